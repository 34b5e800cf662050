/*
 * Builds the column code and caption pairs that an import layout offers for a given import type.
 * Earnings uses credit salary columns, optionally with reimbursement credits depending on the
 * "Process"/"DntModReim" setup. Present_AbsentDays and Attendance both draw on
 * GetAtPayDaysColumns, and Attendance also adds salary head columns and fixed basic and total-day
 * entries. The employee code caption comes from the "empinfo" page field settings, and any other
 * import type yields null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using DaldeNix.DAL;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.BO.Salary.Enum;

namespace DaldeNix.BLL
{
    public partial class SalaryProcessManager
    {
        /// <summary>
        /// Builds a new list on each call; gradeId is read only by the Attendance branch, where a
        /// positive value narrows salary heads to that grade.
        /// </summary>
        public List<SalaryColumn> GetImportColumns(ImportType enumImportType, int gradeId = 0)
        {
            SpinePayCommon.BLL.PageFieldManager objPageFieldManager = new SpinePayCommon.BLL.PageFieldManager(objSpineUserIdentity);
            // Loads the emp_t_code page field so the Earnings layout can show its configured
            // caption rather than the raw code.
            List<PageField> lstEmpInfo = objPageFieldManager.GetList(new List<string> { "empinfo" }, new List<string> { "emp_t_code" }, false, false);

            SpinePayCommon.BLL.AppSetUpManager objCommonSetupManager = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
            AppSetUp objCommonSetupCBO;
            objCommonSetupCBO = objCommonSetupManager.GetItem("Process", "DntModReim");

            string empInfoField = lstEmpInfo.Where(a => a.FieldName == "emp_t_code").FirstOrDefault().FieldCaption;

            if (enumImportType == ImportType.Earnings)
            {
                SalaryColumnManager objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                List<object> lstParameters = new List<object>();
                lstParameters.Add(SalaryColumn.SalaryColumnType.Credit);

                // Reimbursement credits are offered when the setting is missing or exactly "0";
                // any other stored value leaves only plain credit columns.
                if (objCommonSetupCBO == null || objCommonSetupCBO.SetupValue == "0")
                {
                    lstParameters.Add(SalaryColumn.SalaryColumnType.CreditReimburse);
                }

                // Excludes columns attached as MC loan, PF deduction, PF interest or UC loan, and
                // any with LoanInt set to 1, so loan-driven amounts are not offered for import.
                var items = (objSalaryColumnManager.GetList<object>(0, lstParameters).Where(a => a.loan_part != SalaryColumn.AttachAs.Loan_MCloan && a.loan_part != SalaryColumn.AttachAs.Loan_PfDeduct && a.loan_part != SalaryColumn.AttachAs.Loan_PF_interest && a.loan_part != SalaryColumn.AttachAs.UCloan && a.LoanInt != 1));

                // Distinct compares code and name together, so one code stored under two names
                // yields two entries.
                var dic = items?.Select(a => new { a.col_code, a.col_name }).Distinct().ToList();

                if (dic != null)
                {
                    var dicEarnings = new List<SalaryColumn>();
                    // The employee code column goes first, so even with no earning columns the
                    // list holds this one entry.
                    dicEarnings.Add(new SalaryColumn { col_code = "emp_t_code", col_name = empInfoField });
                    foreach (var item in dic)
                    {
                        dicEarnings.Add(new SalaryColumn { col_code = item.col_code, col_name = item.col_name });
                    }
                    return dicEarnings;
                }
            }
            else if (enumImportType == ImportType.Present_AbsentDays)
            {
                // Strips the "empinfo." prefix so codes compare as bare names, then drops
                // identity, period, grade and computed day fields such as day_paid and
                // day_present.
                var lstPADays = GetAtPayDaysColumns().Select(a => new SalaryColumn { col_code = a.col_code.Replace("empinfo.", ""), col_name = a.col_name }).ToList().Where(a => a.col_code != "emp_code" && a.col_code != "GradeId" && a.col_code != "mnth_year" && a.col_code != "RedProc" && a.col_code != "emp_name" && a.col_code != "month_daily" && a.col_code != "day_paid" && a.col_code != "day_present").ToList();
                return lstPADays;

            }
            else if (enumImportType == ImportType.Attendance)
            {
                List<SalaryColumn> lstSalaryColumns = new List<SalaryColumn>();
                SalaryColumnManager objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                lstSalaryColumns.Add(new SalaryColumn { col_code = "basic", col_name = "SYS_Basic" });
                dynamic empHeadCode = null;
                // A gradeId of 0 or below takes salary heads from every grade.
                if (gradeId > 0)
                {
                    empHeadCode = objSalaryColumnManager.GetList()?.Where(x => x.objGrade.GradeId == gradeId)?.ToList()?.Select(a => new { a.col_code, a.col_name })
                        ?.Distinct()?.ToList();
                }
                else
                {
                    empHeadCode = objSalaryColumnManager.GetList().Select(a => new { a.col_code, a.col_name })
                        .Distinct().ToList();
                }
                if (empHeadCode != null)
                {
                    foreach (var item in empHeadCode) { lstSalaryColumns.Add(new SalaryColumn { col_code = item.col_code, col_name = item.col_name }); }
                }
                // Total Days follows the salary heads, ahead of the leave and day fields.
                lstSalaryColumns.Add(new SalaryColumn { col_code = "tot_day", col_name = "Total Days" });

                // Keeps only the listed day, leave and overtime fields; a listed code that
                // GetAtPayDaysColumns does not return is simply absent.
                var lstLeaves = GetAtPayDaysColumns().Select(a => new SalaryColumn { col_code = a.col_code.Replace("empinfo.", ""), col_name = a.col_name }).ToList().Where(a => a.col_code == "emp_t_code" || a.col_code == "mnth_year" || a.col_code == "day_paid" || a.col_code == "day_present" || a.col_code == "sk_leave" || a.col_code == "priv_leave" || a.col_code == "cas_leave" || a.col_code == "compen_leave_enjoy" || a.col_code == "compen_leave_accrued" || a.col_code == "OthLeave" || a.col_code == "wkly_off" || a.col_code == "paid_holiday" || a.col_code == "leave_wo_pay" || a.col_code == "ot_hours" || a.col_code == "not_hours" || a.col_code == "day_absent" || a.col_code == "L1" || a.col_code == "L2" || a.col_code == "L3" || a.col_code == "L4" || a.col_code == "L5").ToList();
                lstLeaves.Where(a => a.col_code == "emp_t_code").FirstOrDefault().PrintOrder = 2;
                lstLeaves.Where(a => a.col_code == "mnth_year").FirstOrDefault().PrintOrder = 1;
                lstLeaves.Where(a => a.col_code == "mnth_year").FirstOrDefault().col_name = "Month - Year";
                // Higher PrintOrder comes first, so emp_t_code (2) precedes mnth_year (1); the
                // LINQ sort is stable, so entries with equal PrintOrder keep their concatenation
                // order.
                var lst = lstSalaryColumns.Concat(lstLeaves).OrderByDescending(a => a.PrintOrder).ToList();
                return lst;
            }
            // Reached for any other import type, and for Earnings when dic is null.
            return null;
        }
    }
}
