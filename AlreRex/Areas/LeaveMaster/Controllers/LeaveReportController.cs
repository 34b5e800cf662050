/*
 * Serves the leave balance report screen and the JSON behind it. Index fills the view's dropdowns
 * and access rights. The page then fetches a table definition (empty header HTML plus column
 * settings) for the chosen report type, and the row data from LeaveSummaryReport or
 * LeaveDetailReport. Both data actions split the chosen year pattern into two integers and pass
 * them with the filters to LeaveMasterManager. GetTableRows turns the DataTable it returns into a
 * list of name-keyed dictionaries for the JSON response. The user identity read from session in
 * the constructor is handed to every manager the controller creates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Mvc;
using AlreRex.Models;
using DraroTro.BO;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DraroTro.BLL.Leave;
using SpinePayCommon.BLL;



namespace AlreRex.Areas.LeaveMaster.Controllers
{
    /// <summary>
    /// MVC controller for the leave report screen; every action except GethdnCtrls carries the same
    /// view-access filter.
    /// </summary>
    public class LeaveReportController : Controller
    {
        PageFieldManager objPageFieldManager = null;
        /// <summary>
        /// Stays null when the session holds no identity entry; the managers built later then
        /// receive null.
        /// </summary>
        SpineUserIdentity objSpineUserIdentity = null;
        private LeaveMasterManager objLeaveMasterManager = null;
        public LeaveReportController()
        {
            // The session key is the text SpineUserIdentity followed by the current session id, so
            // each session has its own entry.
            if (System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = SylaTec.Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);
                UserPageManager objUserPageManager = new UserPageManager(objSpineUserIdentity);
                // The page title is set only when an identity was found in session.
                ViewBag.Title = objUserPageManager.GetPageHeader("leave_report");
            }
        }
        [MenuAccessFilter(UserAction.View, 50)]
        public ActionResult Index()
        {
            // Both helpers write to ViewBag, so they run before the view is returned.
            FillDropDown();
            GetAccessRights();

            StandardFilters objStandardFilter = new StandardFilters();
            return View(objStandardFilter);
        }
       
        [MenuAccessFilter(UserAction.View, 50)]
        public JsonResult GetLeaveSummaryReport_TableDef(bool showEmpName)
        {
            try
            {
                Dictionary<string, string> columns = new Dictionary<string, string>();
                List<string> lstTableHdrs = new List<string>();
                List<object> lstColumnsDef = new List<object>();
                string reportHeader = "<h2>Leave Balance Summary Report</h2>";

                columns.Add("emp_T_code", "Employee Code");
                columns.Add("emp_name", "Employee Name");
                columns.Add("LeaveType", "Leave Type");
                columns.Add("Open_Leave", "Opening");
                columns.Add("Incr_Leave", "Monthly Increment");
                columns.Add("Credit_Leave", "Accrued");
                columns.Add("Used_Leave", "Used");
                columns.Add("Ench_Leave", "Encashment");
                columns.Add("Bal_Leave", "Closing");

                // Headers and column definitions are appended in the same loop, so they stay
                // aligned index by index with the rendered header cells.
                foreach (var item in columns)
                {
                    lstTableHdrs.Add(item.Value);
                    if (item.Key == "emp_T_code" || item.Key == "emp_name")
                    {
                        lstColumnsDef.Add(new { name = item.Key, hidden = showEmpName });
                    }
                    else
                    {
                        lstColumnsDef.Add(new { name = item.Key, className = "text-right" });
                    }
                }

                // The same string serves as both id and name of the table element; the reply
                // carries only the header row, and rows come from LeaveSummaryReport.
                return Json(new { success = true, reportHTML = CreateTable("leaveSummaryReport", "leaveSummaryReport", lstTableHdrs), ColDefs = lstColumnsDef, ReportHeader = reportHeader }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                // Any exception becomes a success=false reply carrying only its message.
                return Json(new { success = false, message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }

        [MenuAccessFilter(UserAction.View, 50)]
        public ActionResult LeaveSummaryReport(StandardFilters objStandardFilters, string forYear, string leaveType)
        {
            DataTable dt = null;
            string errorMsg = string.Empty;
            int forFromYear = 0;
            int forToYear = 0;

            // forYear must hold two parts around a hyphen, such as 4-3; with no hyphen the split
            // yields one element and reading index 1 throws. A count of 2 keeps any later hyphens
            // in the second part.
            string[] yrPattern = forYear.Split(new char[] { '-' }, 2);
            // Conversion.Val reads the leading number and ignores trailing text, so 4-3 gives 4
            // here and 3 below, and a non-numeric part gives 0.
            forFromYear = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(yrPattern[0]));
            forToYear = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(yrPattern[1]));

            objLeaveMasterManager = new LeaveMasterManager(objSpineUserIdentity);
            dt = objLeaveMasterManager.GetLeaveBalanceSummaryReport(objStandardFilters, forFromYear, forToYear, leaveType);

            List<Dictionary<string, object>> rows = GetTableRows(dt);
            // A null row list is sent as an empty array, so the client always receives a data
            // array; errorMsg is always empty here.
            JsonResult jr = Json(new { data = (rows == null ? new List<Dictionary<string, object>>() : rows), errorMsg = errorMsg }, JsonRequestBehavior.AllowGet);
            // Lifts the JSON serializer's default length limit, which a large report could
            // otherwise exceed, failing serialization.
            jr.MaxJsonLength = Int32.MaxValue;
            return jr;
        }

        [MenuAccessFilter(UserAction.View, 50)]
        public JsonResult GetLeaveDetailReport_TableDef(bool showEmpName, bool showNonZeroRecords)
        {
            try
            {
                Dictionary<string, string> columns = new Dictionary<string, string>();
                List<string> lstTableHdrs = new List<string>();
                List<object> lstColumnsDef = new List<object>();
                string reportHeader = "<h2>Leave Balance Detail Report</h2>";

                columns.Add("emp_T_code", "Employee Code");
                columns.Add("emp_name", "Employee Name");
                columns.Add("leavetype", "Leave Type");
                columns.Add("mnth", "For Month");
                columns.Add("opening", "Opening");
                columns.Add("credit", "Accrued");
                columns.Add("monthlyincr", "Monthly Increment");
                columns.Add("used", "Used");
                columns.Add("encashment", "Encashment");
                columns.Add("balance", "Closing");

                foreach (var item in columns)
                {
                    lstTableHdrs.Add(item.Value);
                    // Only leavetype and mnth among these keys are in the dictionary above; they
                    // stay visible without right alignment.
                    if (item.Key == "leavetype" || item.Key == "mnth" || item.Key == "gr_code" || item.Key == "br_code" || item.Key == "dept" || item.Key == "ticket_no")
                    {
                        lstColumnsDef.Add(new { name = item.Key, hidden = false });
                    }
                    else if (item.Key == "emp_T_code" || item.Key == "emp_name")
                    {
                        lstColumnsDef.Add(new { name = item.Key, hidden = showEmpName });
                    }
                    else
                    {
                        lstColumnsDef.Add(new { name = item.Key, hidden = false, className = "text-right" });
                    }
                }

                return Json(new { success = true, reportHTML = CreateTable("leaveDetailReport", "leaveDetailReport", lstTableHdrs), ColDefs = lstColumnsDef, ReportHeader = reportHeader }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return Json(new { success = false, message = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }

        [MenuAccessFilter(UserAction.View, 50)]
        public ActionResult LeaveDetailReport(StandardFilters objStandardFilters, string forYear, string leaveType, bool showNonZeroRecords)
        {
            DataTable dt = null;
            string errorMsg = string.Empty;

            string[] yrPattern = forYear.Split(new char[] { '-' }, 2);
            int forFromYear = 0, forToYear = 0;
            forFromYear = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(yrPattern[0]));
            forToYear = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(yrPattern[1]));

            objLeaveMasterManager = new LeaveMasterManager(objSpineUserIdentity);
            dt = objLeaveMasterManager.GetLeaveBalanceDetailReport(objStandardFilters, forFromYear, forToYear, leaveType, showNonZeroRecords);

            List<Dictionary<string, object>> rows = GetTableRows(dt);
            JsonResult jr = Json(new { data = (rows == null ? new List<Dictionary<string, object>>() : rows), errorMsg = errorMsg }, JsonRequestBehavior.AllowGet);
            jr.MaxJsonLength = Int32.MaxValue;

            return jr;
        }

        /// <summary>
        /// Returns the page field list for user_info as JSON, without the access filter the other
        /// actions carry.
        /// </summary>
        public JsonResult GethdnCtrls()
        {
            return Json(new { success = true, colList = GethdnCtrlsList() }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Builds ViewBag lists for the report type (values 1 and 2), the year pattern and cal,
        /// using a fresh LeaveMasterManager.
        /// </summary>
        private void FillDropDown()
        {
            List<SelectListItem> lstReportType = new List<SelectListItem>();
            lstReportType.Add(new SelectListItem { Text = "Leave Balance Summary Report", Value = "1" });
            lstReportType.Add(new SelectListItem { Text = "Leave Balance Detail Report", Value = "2" });
            ViewBag.ReportType = lstReportType;

            List<SelectListItem> lstYearPattern = new List<SelectListItem>();
            objLeaveMasterManager = new LeaveMasterManager(objSpineUserIdentity);
            // Each entry has the same hyphenated form the data actions parse back from forYear.
            List<string> lstYrPattern = objLeaveMasterManager.GetDistinctYearPatternCombo();

            if (lstYrPattern != null && lstYrPattern.Count > 0)
            {
                foreach (string item in lstYrPattern)
                {
                    // Blank entries are skipped; a non-blank entry without a hyphen would throw at
                    // the index 1 read below.
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        string[] yrPattern = item.Split(new char[] { '-' }, 2);
                        // Each number is passed to GetMonthYearName with the MMM format, and the
                        // two names form a label such as X To Y, while the raw string is kept as
                        // the option value.
                        string fromMnthName = SylaTec.CommonFunctions.GetMonthYearName(Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(yrPattern[0])), "MMM");
                        string toMnthName = SylaTec.CommonFunctions.GetMonthYearName(Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(yrPattern[1])), "MMM");

                        lstYearPattern.Add(new SelectListItem { Text = fromMnthName + " To " + toMnthName, Value = item });
                    }
                }
            }
            ViewBag.YearPattern = lstYearPattern;
            ViewBag.cal = AlreRex.Areas.GeneralUtility.Controllers.CommonController.FillConstMasterDropDown("empgrade", "cal", "0");
        }

        /// <summary>
        /// Converts each DataRow into a dictionary keyed by column name, so the JSON carries named
        /// fields matching the column definition names.
        /// </summary>
        private List<Dictionary<string, object>> GetTableRows(DataTable dt)
        {
            // Returns null rather than an empty list; both data actions replace null with an empty
            // list.
            if (dt == null)
            {
                return null;
            }

            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            Dictionary<string, object> row = null;
            List<string> lstColHeads = new List<string>();

            // Column names are read once, then reused for every row.
            foreach (DataColumn col in dt.Columns)
            {
                lstColHeads.Add(col.ColumnName);
            }

            foreach (DataRow dr in dt.Rows)
            {
                row = new Dictionary<string, object>();

                foreach (string colHead in lstColHeads)
                {
                    // Cell values are added as stored, so database nulls reach the serializer as
                    // DBNull values.
                    object values = dr[colHead];
                    row.Add(colHead, values);
                }
                rows.Add(row);
            }

            return rows;
        }

        /// <summary>
        /// Renders an empty table element with the grid's style classes and only a header row; the
        /// body is filled on the client.
        /// </summary>
        private string CreateTable(string id, string name, List<string> lstColumns)
        {
            TagBuilder table = new TagBuilder("table");
            table.MergeAttribute("name", name);
            table.MergeAttribute("id", id);
            table.MergeAttribute("class", "table table-striped table-bordered table-hover compact nowrap dataTable dataTblErr");
            // InnerHtml takes the header markup as is, with no encoding.
            table.InnerHtml = CreateTableHeader(lstColumns);
            return table.ToString(TagRenderMode.Normal);

        }
        private string CreateTableHeader(List<string> lstColumns)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("\t<thead>");
            sb.AppendLine("\t<tr>");

            foreach (var colname in lstColumns)
            {
                // Header text is written into the cell verbatim, one th per entry in list order.
                sb.AppendFormat("\t\t<th>{0}</th>\n", colname);
            }
            sb.AppendLine("\t</tr>");
            sb.AppendLine("\t</thead>");
            return sb.ToString();
        }
        /// <summary>
        /// Loads the current user's button rights for the leave_report page into ViewBag.MenuRights
        /// for the view.
        /// </summary>
        private void GetAccessRights()
        {
            GroupMenuRights objMenuRights = new GroupMenuRights();
            // The GroupMenuRights created just above is replaced by this call's result.
            objMenuRights = EmployeeManager.GetUserCRUDButtonRights("leave_report", true);

            ViewBag.MenuRights = objMenuRights;
        }
        private List<PageField> GethdnCtrlsList()
        {
            // A local manager is created per call from the session identity; the class field of
            // the same name is not used.
            PageFieldManager objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
            List<PageField> hdnCtrlsList;
            hdnCtrlsList = objPageFieldManager.GetList("user_info", false, false);

            return hdnCtrlsList;
        }
    }
}
