/*
 * Builds the select lists that the configuration views read from ViewBag, as part of the
 * ConfigController partial class. FillDropDown_Process draws on salary column data, the grades of
 * current employees, budget app setup values and a constant master to fill the round-off, column,
 * variable, grade, budget and payment lists. FillDropDown_Utility turns the fixed table map from
 * DictionaryModule into a module list. Both fill methods only write ViewBag keys, so they must run
 * before the view that reads those keys is rendered. The two SaveAppSetup overloads forward to a
 * three-argument SaveAppSetup, passing either one module name or a list of module names.
 */
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DraroTro.BO;
using DaldeNix.BLL;
using AlreRex.Areas.GeneralUtility.Controllers;
using SylaTec;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using SpineDBHelper;

namespace AlreRex.Areas.AppSettings.Controllers
{
    public partial class ConfigController : Controller
    {
        #region Private void
        private void FillDropDown_Process()
        {
            // Only the label wording changes: "Amount" when either the international or UAE flag
            // is set, otherwise "Rupee". Option values stay the same.
            string RoundText = SpinePayFilters.International_version || SpinePayFilters.UAE_Version ? "Amount" : "Rupee";
            List<SelectListItem> ddlRoundBasic = new List<SelectListItem>();
            ddlRoundBasic.Add(new SelectListItem { Text = "No Round Off", Value = "0" });
            ddlRoundBasic.Add(new SelectListItem { Text = String.Format("Near to {0}", RoundText), Value = "1" });
            ddlRoundBasic.Add(new SelectListItem { Text = String.Format("Next to {0}", RoundText), Value = "2" });
            ddlRoundBasic.Add(new SelectListItem { Text = String.Format("Prior to {0}", RoundText), Value = "3" });
            ViewBag.RoundBasic = ddlRoundBasic;

            // Codes 0 to 3 match the basic list, so the same value keeps the same meaning in both
            // lists. Codes 4 and 5 add rounding to tens for net salary only.
            List<SelectListItem> ddlRoundNetSalary = new List<SelectListItem>();
            ddlRoundNetSalary.Add(new SelectListItem { Text = "No Round Off", Value = "0" });
            ddlRoundNetSalary.Add(new SelectListItem { Text = String.Format("Near to {0}", RoundText), Value = "1" });
            ddlRoundNetSalary.Add(new SelectListItem { Text = String.Format("Next to {0}", RoundText), Value = "2" });
            ddlRoundNetSalary.Add(new SelectListItem { Text = String.Format("Prior to {0}", RoundText), Value = "3" });
            ddlRoundNetSalary.Add(new SelectListItem { Text = String.Format("Near to 10 {0}", RoundText), Value = "4" });
            ddlRoundNetSalary.Add(new SelectListItem { Text = String.Format("Next to 10 {0}", RoundText), Value = "5" });
            ViewBag.RoundNetSalary = ddlRoundNetSalary;

            List<SelectListItem> ddlColumn = new List<SelectListItem>();
            SalaryColumnManager objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
            List<DraroTro.BO.Salary.SalaryColumn> lstSalaryColumn = objSalaryColumnManager.GetList();
            // If GetList returns null, this list is null and the column list stays empty instead
            // of failing.
            List<String> lstSalaryColumnGroup = lstSalaryColumn?.Select(x => x.col_code)?.Distinct().ToList();
            if (lstSalaryColumnGroup != null)
                foreach (var dr in lstSalaryColumnGroup)
                    ddlColumn.Add(new SelectListItem { Value = dr, Text = dr });
            // Text equals Value here, so the list is ordered by column code using alphanumeric
            // comparison.
            ddlColumn.Sort((s1, s2) => SylaTec.GlobalFunctions.SortByAlphaNumeric(s1.Text, s2.Text));
            ViewBag.ColumnList = ddlColumn;

            // The match is on "v" anywhere in the lower-cased code, so both "V1" and "ADV" are
            // included but "BASIC" is not.
            ViewBag.VariableList = ddlColumn.Where(x => x.Text.ToLower().Contains("v")).ToList();

            List<SelectListItem> ddlGradeOrder = new List<SelectListItem>();

            Dictionary<string, string> dicGrade = new Dictionary<string, string>();
            dicGrade.Add("GradeId", "empinfo");
            objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
            DraroTro.BO.StandardFilters objStandardFilters = new DraroTro.BO.StandardFilters();
            objStandardFilters.EmployeeStatus = "Current";
            DataTable dtGrades = objEmployeeManager.GetList(objStandardFilters, dicGrade, 0);
            // The number of distinct grades among current employees. It is the target count used
            // below.
            int TotalGrade = dtGrades.AsEnumerable().Select(x => x.Field<int>("GradeId")).Distinct().ToList().Count();
            List<DraroTro.BO.Salary.SalaryColumn> lstSalaryVariables = objSalaryColumnManager.GetVariables(0);
            if (lstSalaryVariables != null)
            {
                List<String> lstSalaryVariablesGroup = lstSalaryVariables != null ? lstSalaryVariables.Select(x => x.col_code).Distinct().ToList() : null;
                if (lstSalaryVariablesGroup != null)
                    foreach (var item in lstSalaryVariablesGroup)
                        if (lstSalaryVariables.Where(x => x.col_code == item).Count() == TotalGrade)
                            ddlGradeOrder.Add(new SelectListItem { Value = item, Text = item });
                // Set only when variables were returned, so otherwise ViewBag.ColumnSetup is
                // absent rather than empty.
                ViewBag.ColumnSetup = ddlGradeOrder;
            }

            List<AppSetUp> forBudget = new List<AppSetUp>();
            AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            forBudget = objAppSetUpManager.GetList(appSetup_Budget, false);
            // A missing setup type gives null from FirstOrDefault, which is not "1". Either
            // setting equal to "1" turns the flag on.
            if (forBudget.Where(x => x.SetupType == "BudgWorkForceCount").Select(x => x.SetupValue).FirstOrDefault() == "1" ||
                forBudget.Where(x => x.SetupType == "BudgExpenditure").Select(x => x.SetupValue).FirstOrDefault() == "1")
            {
                ViewBag.showBudgetBaseOrder = "showBudgetBaseOrder";
            }

            List<SelectListItem> ddlSalType = new List<SelectListItem>();
            List<SelectListItem> basicCols = new List<SelectListItem>();
            // The Value of each entry is replaced with its Text, so these options post the display
            // text, not the master's value.
            var empPaySalTypes = CommonController.FillConstMasterDropDown("EMPPAY", "SAL_TYPE", "1");
            if (empPaySalTypes != null)
            {
                foreach (SelectListItem dr in empPaySalTypes)
                {
                    ddlSalType.Add(new SelectListItem { Text = dr.Text, Value = dr.Text });
                }
            }

            if (lstSalaryVariables != null)
            {
                List<String> lstSalaryVariablesGroup = lstSalaryVariables != null ? lstSalaryVariables.Select(x => x.col_code).Distinct().ToList() : null;
                if (lstSalaryVariablesGroup != null)
                    foreach (var item in lstSalaryVariablesGroup)
                    {
                        // The first row for each code supplies the name, giving a label such as
                        // "Basic - V1". That row always exists because the code came from this
                        // same list.
                        var alt = lstSalaryVariables.Where(x => x.col_code == item)?.FirstOrDefault().col_name;
                        basicCols.Add(new SelectListItem { Value = item, Text = $"{alt} - {item}" });
                    }
            }

            // Salary types come first, followed by the variable columns.
            ddlSalType = ddlSalType.Concat(basicCols).ToList();
            ViewBag.PaymentCol = ddlSalType;
        }

        private void FillDropDown_Utility()
        {
            List<SelectListItem> ddlModule = new List<SelectListItem>();
            Dictionary<string, Dictionary<string, string>> dic = DictionaryModule();
            if (dic != null)
                foreach (var item in dic)
                    ddlModule.Add(new SelectListItem { Value = item.Key, Text = item.Value.FirstOrDefault().Key });
            ViewBag.Module = ddlModule;
        }

        /// <summary>
        /// Builds a new map on each call, keyed by table name. Each entry holds a single pair of
        /// display label to name column.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> DictionaryModule()
        {
            Dictionary<string, Dictionary<string, string>> dic = new Dictionary<string, Dictionary<string, string>>();
            dic.Add("empinfo", new Dictionary<string, string>() { { "Employee", "emp_name" } });
            dic.Add("empgrade", new Dictionary<string, string>() { { "Grade", "grade" } });
            dic.Add("empbranch", new Dictionary<string, string>() { { "Branch", "branch" } });
            dic.Add("empdept", new Dictionary<string, string>() { { "Department", "dept" } });
            dic.Add("empcategory", new Dictionary<string, string>() { { "Category", "categoryname" } });
            dic.Add("desigmaster", new Dictionary<string, string>() { { "Designation", "designame" } });
            dic.Add("divisionmaster", new Dictionary<string, string>() { { "Division", "divisionname" } });
            dic.Add("empgroup", new Dictionary<string, string>() { { "Project", "groupname" } });
            dic.Add("empunit", new Dictionary<string, string>() { { "Unit", "unitname" } });
            return dic;
        }
        #endregion

        #region AppSetup
        private bool SaveAppSetup(List<AppSetUp> lstAppSetUp, string forModule)
        {
            // The cast picks the three-argument overload, passing a null module list.
            return SaveAppSetup(lstAppSetUp, forModule, (List<string>)null);
        }
        private bool SaveAppSetup(List<AppSetUp> lstAppSetUp, List<string> lstForModule)
        {
            // Passes an empty single-module name along with the list of modules.
            return SaveAppSetup(lstAppSetUp, string.Empty, lstForModule);
        }
        #endregion
    }
}
