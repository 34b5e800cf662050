/*
 * Fills ViewBag with the option lists that the configuration master views bind their drop-downs
 * to, all from the one private method FillDropdown_Master. It builds each list in turn from one of
 * three sources: manager objects from the SpinePayCommon and DraroTro business layers, the
 * CommonController.FillConstMasterDropDown helper, or fixed entries written in the code. Each
 * source's items are copied into SelectListItem objects so a view can bind them directly. A null
 * list from a manager or the helper becomes an empty list; the one exception is the company list,
 * whose null makes ViewBag.CustPreFixLength null instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System.Web.Security;
using System.Web.Mvc;
using System.Net.Mail;
using System.Web.Hosting;
using AlreRex.Areas.GeneralUtility.Controllers;
using SpinePayCommon.BO;
using SpinePayCommon.BO.Helpers;
using SpinePayCommon.BLL;
using DraroTro.BO;
using DraroTro.BLL;
using System.Web.UI;
using SpineDBHelper;
using FarPoint.Web.Spread;



namespace AlreRex.Areas.AppSettings.Controllers
{
    public partial class ConfigController : Controller
    {
        /// <summary>
        /// Returns nothing; its whole effect is the ViewBag entries it writes, so an action must
        /// call it before rendering a view that reads them. Each call makes many separate
        /// data-layer requests, one per list.
        /// </summary>
        private void FillDropdown_Master()
        {

            // This assigns the class-level objAppSetUpManager field rather than a local, so the
            // field holds this new manager after the call. The same objSpineUserIdentity is passed
            // to every manager created in this method.
            objAppSetUpManager = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
            List<SpinePayCommon.BO.Helpers.Shifts> ShiftList = objAppSetUpManager.GetShiftList();
            List<SelectListItem> _sli = new List<SelectListItem>();
            if (ShiftList != null)
            {
                foreach (SpinePayCommon.BO.Helpers.Shifts row in ShiftList)
                {
                    // ShiftId becomes the posted value and ShiftCode the visible text;
                    // Convert.ToString gives the id's plain string form, so an id of 12 posts
                    // "12".
                    _sli.Add(new SelectListItem { Value = Convert.ToString(row.ShiftId), Text = row.ShiftCode });
                }
            }

            ViewBag.ShiftList = _sli;

            // Day numbers run 1 to 7 starting at Sunday, so a posted 2 means Monday; the form
            // sends this number, not the day's name.
            List<SelectListItem> WeekdayList = new List<SelectListItem>();
            WeekdayList.Add(new SelectListItem { Text = "Sunday", Value = "1" });
            WeekdayList.Add(new SelectListItem { Text = "Monday", Value = "2" });
            WeekdayList.Add(new SelectListItem { Text = "Tuesday", Value = "3" });
            WeekdayList.Add(new SelectListItem { Text = "Wednesday", Value = "4" });
            WeekdayList.Add(new SelectListItem { Text = "Thusday", Value = "5" });
            WeekdayList.Add(new SelectListItem { Text = "Friday", Value = "6" });
            WeekdayList.Add(new SelectListItem { Text = "Saturday", Value = "7" });
            ViewBag.Weekdays = WeekdayList;

            // The company list is not shown as a drop-down; it is used only to size the prefix
            // length below.
            CompanyManager objCompanyManager = new CompanyManager(objSpineUserIdentity);
            List<DraroTro.BO.Company> CompanyInfoList = objCompanyManager.GetList();

            // Takes the length of the longest CompAlias across all companies: aliases "AB" and
            // "XYZ" give 3. The cast to int? lets the conditional yield null when GetList returns
            // null.
            ViewBag.CustPreFixLength = (CompanyInfoList == null) ? (int?)null : CompanyInfoList.Max(x => x.CompAlias.Length);

            CurrencyManager currencyobj = new CurrencyManager(objSpineUserIdentity);
            List<DraroTro.BO.Currency> CurrencyList = currencyobj.GetList();
            List<SelectListItem> _sli3 = new List<SelectListItem>();
            if (CurrencyList != null)
            {
                foreach (DraroTro.BO.Currency row in CurrencyList)
                {
                    // CurrencyName is shown and CurrencyId is posted, as its ToString form.
                    _sli3.Add(new SelectListItem { Text = row.CurrencyName, Value = row.CurrencyId.ToString() });


                }
            }
            ViewBag.CurrencyList = _sli3;

            List<SelectListItem> _sli2 = new List<SelectListItem>();

            // Reads the list kept under group EMPINFO and key WebFlag. Only Text and Value are
            // copied into new items, so any Selected state on the returned items is dropped.
            MultiSelectList values = CommonController.FillConstMasterDropDown("EMPINFO", "WebFlag", "");

            if (values != null)
            {
                foreach (SelectListItem row in values)
                {
                    _sli2.Add(new SelectListItem { Text = row.Text, Value = row.Value });
                }
            }

            ViewBag.AllowWeblogin = _sli2;

            // One list instance backs four ViewBag entries, so changing an item through any of
            // them, such as setting Selected, changes it for all four. Value 0 means No and 1
            // means Yes.
            List<SelectListItem> _Flags = new List<SelectListItem>();
            _Flags.Add(new SelectListItem { Text = "No", Value = "0" });
            _Flags.Add(new SelectListItem { Text = "Yes", Value = "1" });
            ViewBag.AssignAutoShift = _Flags;
            ViewBag.MobileLogin = _Flags;
            ViewBag.MobileMarkInOut = _Flags;
            ViewBag.MarkAttenPunchOnLogin = _Flags;

            List<SelectListItem> _sli1 = new List<SelectListItem>();

            // The variable values is reused here for the CardPunch key of the same EMPINFO group;
            // the copy loop below works the same way as the one for WebFlag.
            values = CommonController.FillConstMasterDropDown("EMPINFO", "CardPunch", "");

            if (values != null)
            {
                foreach (SelectListItem row in values)
                {
                    _sli1.Add(new SelectListItem { Text = row.Text, Value = row.Value });
                }
            }
            ViewBag.MultiCardPunchEntry = _sli1;


            // One HRMSInfoManager serves the eight group lists that follow. Each list maps ItemVal
            // to the posted value and ItemText to the shown text, and a null result leaves its
            // ViewBag entry as an empty list.
            HRMSInfoManager obbranch = new HRMSInfoManager(objSpineUserIdentity);
            List<SelectListItem> _sli11 = new List<SelectListItem>();
            List<SpinePayCommon.BO.EntityConstant> ConstMaster = obbranch.GetHolidayCalendar();
            if (ConstMaster != null)
            {
                foreach (SpinePayCommon.BO.EntityConstant row in ConstMaster)
                {

                    _sli11.Add(new SelectListItem { Value = row.ItemVal, Text = row.ItemText });
                }
            }
            ViewBag.HolidayCalendar = _sli11;
            List<SelectListItem> _sli22 = new List<SelectListItem>();
            List<SpinePayCommon.BO.EntityConstant> ConstMaster2 = obbranch.GetAttendanceGroup();
            if (ConstMaster2 != null)
            {
                foreach (SpinePayCommon.BO.EntityConstant row in ConstMaster2)
                {

                    _sli22.Add(new SelectListItem { Value = row.ItemVal, Text = row.ItemText });
                }
            }
            ViewBag.AttendanceGroup = _sli22;
            List<SelectListItem> _sli32 = new List<SelectListItem>();
            List<SpinePayCommon.BO.EntityConstant> ConstMaster3 = obbranch.GetExpenseGroup();
            if (ConstMaster3 != null)
            {
                foreach (SpinePayCommon.BO.EntityConstant row in ConstMaster3)
                {

                    _sli32.Add(new SelectListItem { Value = row.ItemVal, Text = row.ItemText });
                }
            }
            ViewBag.ExpenseGroup = _sli32;
            List<SelectListItem> _sli42 = new List<SelectListItem>();
            List<SpinePayCommon.BO.EntityConstant> ConstMaster4 = obbranch.GetPMSCategory();
            if (ConstMaster4 != null)
            {
                foreach (SpinePayCommon.BO.EntityConstant row in ConstMaster4)
                {

                    _sli42.Add(new SelectListItem { Value = row.ItemVal, Text = row.ItemText });
                }
            }
            ViewBag.PMSCategory = _sli42;
            List<SelectListItem> _sli43 = new List<SelectListItem>();
            List<SpinePayCommon.BO.EntityConstant> ConstMaster5 = obbranch.GetTravelRequestGroup();
            if (ConstMaster5 != null)
            {
                foreach (SpinePayCommon.BO.EntityConstant row in ConstMaster5)
                {

                    _sli43.Add(new SelectListItem { Value = row.ItemVal, Text = row.ItemText });
                }
            }


            ViewBag.TravelRequestGroup = _sli43;

            List<SelectListItem> _sli5 = new List<SelectListItem>();
            List<SpinePayCommon.BO.EntityConstant> ConstMaster6 = obbranch.GetRequestDeskGroup();
            if (ConstMaster6 != null)
            {
                foreach (SpinePayCommon.BO.EntityConstant row in ConstMaster6)
                {

                    _sli5.Add(new SelectListItem { Value = row.ItemVal, Text = row.ItemText });
                }
            }
            ViewBag.RequestDeskGroup = _sli5;
            List<SelectListItem> _sli2i = new List<SelectListItem>();
            // The LeavePlanner entry is filled from GetTeamMast, so the leave planner choices are
            // exactly the entries that call returns.
            List<SpinePayCommon.BO.EntityConstant> ConstMaster7 = obbranch.GetTeamMast();
            if (ConstMaster7 != null)
            {
                foreach (SpinePayCommon.BO.EntityConstant row in ConstMaster7)
                {

                    _sli2i.Add(new SelectListItem { Value = row.ItemVal, Text = row.ItemText });
                }
            }
            ViewBag.LeavePlanner = _sli2i;
            List<SelectListItem> _sli3i = new List<SelectListItem>();
            List<SpinePayCommon.BO.EntityConstant> ConstMaster8 = obbranch.GetDiscussionGroup();
            if (ConstMaster8 != null)
            {
                foreach (SpinePayCommon.BO.EntityConstant row in ConstMaster8)
                {

                    _sli3i.Add(new SelectListItem { Value = row.ItemVal, Text = row.ItemText });
                }
            }
            ViewBag.DiscussionGroup = _sli3i;
            List<SelectListItem> _sli4i = new List<SelectListItem>();
            List<SpinePayCommon.BO.EntityConstant> ConstMaster9 = obbranch.GetTrainingGroup();
            if (ConstMaster9 != null)
            {
                foreach (SpinePayCommon.BO.EntityConstant row in ConstMaster9)
                {

                    _sli4i.Add(new SelectListItem { Value = row.ItemVal, Text = row.ItemText });
                }
            }
            ViewBag.TrainingGroup = _sli4i;
            List<SelectListItem> _EmpNameFormat = new List<SelectListItem>();
            // The codes are what gets posted; their letters follow the order of the names in each
            // text, for example LFM for last, first, middle.
            _EmpNameFormat.Add(new SelectListItem { Text = "First Name_Middle Name_Last Name", Value = "FML" });
            _EmpNameFormat.Add(new SelectListItem { Text = "Last Name_First Name_Middle Name", Value = "LFM" });
            ViewBag.EmpNameFormat = _EmpNameFormat;

            // Eight fixed prefix sources; the posted Value string, not the label, identifies the
            // choice, so a Value changed here must match whatever stored setting it is compared
            // with.
            List<SelectListItem> _PrefixAlias = new List<SelectListItem>();
            _PrefixAlias.Add(new SelectListItem { Text = "Company", Value = "user_info" });
            _PrefixAlias.Add(new SelectListItem { Text = "Grade", Value = "empgrade" });
            _PrefixAlias.Add(new SelectListItem { Text = "Branch ", Value = "empbranch" });
            _PrefixAlias.Add(new SelectListItem { Text = "Department", Value = "empdept" });
            _PrefixAlias.Add(new SelectListItem { Text = "Division", Value = "DivisionMaster" });
            _PrefixAlias.Add(new SelectListItem { Text = "Unit", Value = "EmpUnit" });
            _PrefixAlias.Add(new SelectListItem { Text = "Project", Value = "EmpGroup" });
            _PrefixAlias.Add(new SelectListItem { Text = "Category", Value = "EmpCategory" });

            ViewBag.PrefixAlias = _PrefixAlias;




        }




    }
}
