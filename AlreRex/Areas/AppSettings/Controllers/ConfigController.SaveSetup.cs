/*
 * Saves application setup values and writes one user-log entry per changed setting, and fills view
 * data for the Form16 and budget-variable setup screens. SaveAppSetup blanks numeric values to
 * "0", saves through the controller's shared AppSetUpManager, and on success passes only the
 * changed settings to SaveLog. SaveLog maps the "App Setup {module}" label to a log module name
 * through GetFiexedModuleName and stores one UserLog per setting. The save outcome goes back both
 * as the return value and as a toast message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using System.Reflection;

using SylaTec;
using SylaTec.Properties;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using AlreRex.Models;
using AlreRex.Models.SpineDBCalls;


namespace AlreRex.Areas.AppSettings.Controllers
{
    public partial class ConfigController : Controller
    {
        #region Functions
        /// <summary>
        /// Save App Settings Information
        /// </summary>
        /// <param name="lstAppSetUp"></param>
        /// <param name="forModule"></param>
        /// <returns></returns>
        private bool SaveAppSetup(List<AppSetUp> lstAppSetUp, string forModule, List<string> lstForModule)
        {
            // Starts false so a failure before the explicit assignments still reports false; the
            // catch block returns false without a toast message or the reviewer flag.
            bool blnResult = false;
            SpineEssData.SpineEssData objSpineEssData = null;

            try
            {

                blnResult = true;
                objSpineEssData = General.GetEssData(objSpineUserIdentity.UserKey);

                if (lstAppSetUp != null)
                {
                    objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);

                    // Settings with ValueType 1 are treated as numeric, so a null or whitespace
                    // value is stored as "0" instead of blank.
                    foreach (AppSetUp item in lstAppSetUp.Where(x => x.ValueType == 1).ToList())
                    {
                        if ((Convert.ToString(item.SetupValue ?? "")).Trim() == string.Empty) item.SetupValue = "0";
                    }

                    // A single module name or a list of module names picks which Save overload
                    // runs; the list form is used when several modules are saved together.
                    if (lstForModule == null)
                        result = objAppSetUpManager.Save(lstAppSetUp, forModule);
                    else result = objAppSetUpManager.Save(lstAppSetUp, lstForModule);

                    // The manager reports success as an empty string and failure as message text,
                    // which is shown directly in the error toast.
                    if (result == string.Empty)
                    {
                        // Keeps only settings whose value changed and which are not blank on both
                        // sides. For example, old "5" and new "5" is dropped, old "" and new "" is
                        // dropped, and old "" and new "0" (after the blank-to-zero step) is kept
                        // and logged.
                        List<AppSetUp> appSetUp = lstAppSetUp.Where(x => ((x.SetupValue ?? "").Trim() != string.Empty || (x.OldSetupValue ?? "").Trim() != string.Empty) && x.SetupValue != x.OldSetupValue).ToList();
                        if (lstForModule == null)
                        {
                            SaveLog(appSetUp, string.Format("App Setup {0}", forModule));
                        }
                        else
                        {
                            // Changed settings are grouped by DisplayValue, so each module gets
                            // its own log label and modules with no changes write nothing.
                            foreach (string moduleName in lstForModule)
                            {
                                List<AppSetUp> appSetUp1 = appSetUp.Where(x => x.DisplayValue == moduleName).ToList();
                                if (appSetUp1 != null && appSetUp1.Count() > 0)
                                {
                                    SaveLog(appSetUp1, string.Format("App Setup {0}", moduleName));
                                }
                            }
                        }
                        this.AddToastMessage("Success", Resources.AppSettingsSave, ToastType.Info);
                        blnResult = true;
                    }
                    else
                    {
                        this.AddToastMessage("Error", result, ToastType.Error);
                        blnResult = false;
                    }
                }
                else
                {
                    this.AddToastMessage("Error", Resources.AppSettingsNotFound, ToastType.Error);
                    blnResult = false;
                }

                // The reviewer flag depends only on the user's client record: it is true for
                // client ID 6555 or 10409, or for a demo account. It is set whatever the save
                // outcome, but only when no exception occurred.
                if (objSpineEssData != null && ((Convert.ToInt64(objSpineEssData.ClientID) == 6555 || Convert.ToInt64(objSpineEssData.ClientID) == 10409) || objSpineEssData.isDemo)) ViewBag.IsReviewerClient = true;
                else ViewBag.IsReviewerClient = false;

                    return blnResult;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Save App Settings Log
        /// </summary>
        /// <param name="lstAppSetUp_Log"></param>
        /// <param name="forModule"></param>
        private void SaveLog(List<AppSetUp> lstAppSetUp_Log, string forModule)
        {
            // A null list writes nothing; an empty list creates the manager but writes no entries.
            if (lstAppSetUp_Log != null)
            {
                UserLog objUserLog = null;
                UserLogManager objUserLogManager = new UserLogManager(objSpineUserIdentity);
                // The label is mapped once before the loop, so every entry in this call shares the
                // same module ID.
                forModule = GetFiexedModuleName(forModule);

                foreach (AppSetUp item in lstAppSetUp_Log)
                {
                    // Each changed setting gets its own entry with the current time, the ViewEdit
                    // action and a remark built from that setting and the mapped module name.
                    objUserLog = new UserLog();
                    objUserLog.UserId = objSpineUserIdentity.UserId;
                    objUserLog.EntryTime = System.DateTime.Now;
                    objUserLog.ModuleId = forModule;
                    objUserLog.ActionId = (int)enumUserActionPage.ViewEdit;

                    objUserLog.Remarks = GetRemarkForLog(item, forModule);

                    objUserLogManager.Save(objUserLog);
                }
            }
        }

        /// <summary>
        /// To fill the dropdowns for Form16 Section
        /// </summary>
        private void FillDropDown_Form16()
        {
            ViewBag.HRAExemption = Areas.GeneralUtility.Controllers.CommonController.FillConstMasterDropDown("Form16", "HRAExemption", "");

            SpinePayCommon.BLL.PageFieldManager pageFieldManager = new PageFieldManager(objSpineUserIdentity);

            List<string> uiTypeList = new List<string>();
            uiTypeList.Add("bank_acno");
            uiTypeList.Add("AltBankAccNo");
            uiTypeList.Add("AltBankAccNo1");
            uiTypeList.Add("AltBankAccNo2");
            uiTypeList.Add("AccountCode");

            List<string> lstPageUrl = new List<string>();
            lstPageUrl.Add("empinfo");
            List<SpinePayCommon.BO.PageField> pageFields = pageFieldManager.GetList(lstPageUrl, uiTypeList, false, false);
            // Lists employee-info page fields of the five account-related UI types, ordered by
            // caption, with FieldName as the value; a null result gives an empty list.
            ViewBag.TanFields = new SelectList((pageFields ?? new List<SpinePayCommon.BO.PageField>()).OrderBy(x => x.FieldCaption), "FieldName", "FieldCaption");

            // The rounding options are stored under values "1" and "2", which is what gets saved
            // for this setting.
            List<SelectListItem> rounRupees = new List<SelectListItem>();
            rounRupees.Add(new SelectListItem { Text = "Near to Rs. 10/-", Value = "1" });
            rounRupees.Add(new SelectListItem { Text = "Next to Rs. 10/-", Value = "2" });
            ViewBag.RoundRupees = rounRupees;
        }

        /// <summary>
        /// To Fill Active Budget Variables for Individual Reference
        /// </summary>
        private void GetActiveBudgetVariables()
        {
            DaldeNix.BLL.SalaryColumnManager objSalaryColumnManager = new DaldeNix.BLL.SalaryColumnManager(objSpineUserIdentity);
            List<SelectListItem> listItem = new List<SelectListItem>();

            DraroTro.BO.StandardFilters objStandardFilters = new StandardFilters();
            objStandardFilters.EmployeeStatus = "Current";
            objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
            DataTable dtTableEmployee = objEmployeeManager.GetList(objStandardFilters, new Dictionary<string, string>() { { "GradeId", "empinfo" } }, 0);
            // Counts the distinct GradeId values among current employees, for example 3 when
            // employees belong to grades 1, 2 and 4.
            int totalGrades = (from DataRow dr in dtTableEmployee.AsEnumerable() select dr.Field<int>("GradeId")).Distinct().ToList().Count();

            List<SalaryColumn> salaryColumns = objSalaryColumnManager.GetVariables(0);

            if (salaryColumns != null)
            {
                List<string> distinctCaptionCodeList = salaryColumns != null ? salaryColumns.Select(x => x.col_code).Distinct().ToList() : null;

                if (distinctCaptionCodeList != null)
                {
                    foreach (string item in distinctCaptionCodeList)
                    {
                        // A column code is offered only when it has at least as many variable rows
                        // as there are grades. With 3 grades, a code with 3 rows is listed and one
                        // with 2 is not. This counts rows, not distinct grades per code.
                        if (salaryColumns.Where(x => x.col_code == item).Count() >= totalGrades)
                            listItem.Add(new SelectListItem { Value = item, Text = item });
                    }
                }
                // ColumnSetup is only assigned when GetVariables returns a list; otherwise it
                // stays unset.
                ViewBag.ColumnSetup = listItem;
            }
        }

        /// <summary>
        /// To get Fixed Module Name
        /// </summary>
        /// <param name="forModule"></param>
        /// <returns></returns>
        private string GetFiexedModuleName(string forModule)
        {
            // The budget label is replaced by the page header stored for "BudgetBase", so the log
            // shows that page's display name.
            if (forModule == string.Format("App Setup {0}", appSetup_Budget))
            {
                UserPageManager userPageManager = new UserPageManager(objSpineUserIdentity);
                forModule = userPageManager.GetPageHeader("BudgetBase");
            }
            else
            {
                Dictionary<string, string> moduleList = new Dictionary<string, string>();
                // Tax projection and Form16 settings share one log module name, so both are logged
                // under "App Setup Income Tax". Any other label is returned unchanged.
                moduleList.Add(string.Format("App Setup {0}", appSetup_TaxProjection), "App Setup Income Tax");
                moduleList.Add(string.Format("App Setup {0}", appSetup_Form16), "App Setup Income Tax");

                if (moduleList.ContainsKey(forModule))
                    forModule = moduleList.Where(x => x.Key == forModule).Select(y => y.Value).FirstOrDefault().ToString();
            }
            return forModule;
        }
        #endregion
    }
}
