/*
 * Helpers for the tax projector actions. The generated-file methods find an employee's projection
 * PDF by scanning year-prefixed folders under the generate path. Deleting the file and building
 * its download link both go through that one lookup and append the same <db>-Tax-<code>.pdf name
 * to the folder it returns. The two Print methods build HTML tables from a TaxProjection with a
 * StringBuilder, HTML-encoding text that comes from data. With NegativeTax false, they show
 * negative balances as zero without changing the object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.Tax;
using AlreRex.Areas.GeneralUtility.Controllers;

namespace AlreRex.Areas.TaxManager.Controllers
{
    /// <summary>
    /// What the actions of TaxProjectorController use: the import folder, the rights of the
    /// page, the generated file of an employee's projection, and the projection and computation
    /// tables that are put in the tax projection template (also the payslip's @@TaxProj).
    /// </summary>
    public partial class TaxProjectorController : Controller
    {
        /// <summary>
        /// Read from CommonController each time a controller instance is created.
        /// </summary>
        string ImportFileUploadPath = CommonController.taxProjectionImportFileUploadPath;

        private void GetAccessRights()
        {
            // Stores the CRUD button rights of the TaxProjection menu in ViewBag, where the
            // rendered view can read them.
            ViewBag.MenuRights = EmployeeManager.GetUserCRUDButtonRights("TaxProjection", true);
        }

        #region Generated files

        /// <summary>
        /// The folder of the generated projection of the employee for the year starting in year1
        /// (GenratePDFFile writes it to a "frommy-tomy" folder), as a path under the application;
        /// null when there is none.
        /// </summary>
        private string GetTaxProjectionFolder(string emp_t_code, int year1)
        {
            // The search runs in the mapped physical folder, but the returned value is built from
            // the virtual path so callers can map it again or use it in a link.
            string root = CommonController.GetServerMapPath(taxProjectionGenratePath);
            if (!Directory.Exists(root))
            {
                // A missing generate folder means nothing was generated, which is the same answer
                // as no match.
                return null;
            }
            // The name joins mDbName and the employee code; for example, db ABC and code E01 give
            // ABC-Tax-E01.pdf.
            string fileName = string.Format("{0}-Tax-{1}.pdf", mDbName, emp_t_code);
            // Only folders whose name begins with year1 are searched, so 2023 matches a folder
            // named 2023-... The first folder returned that holds the file is the answer.
            foreach (string folder in Directory.GetDirectories(root, string.Format("{0}*", year1)))
            {
                if (System.IO.File.Exists(Path.Combine(folder, fileName)))
                {
                    // The virtual path ends with a slash, so callers append the file name
                    // directly.
                    return string.Format("{0}{1}/", taxProjectionGenratePath, Path.GetFileName(folder));
                }
            }
            return null;
        }

        private void DeleteTaxProjectionFile(string emp_t_code, int year1)
        {
            string path = GetTaxProjectionFolder(emp_t_code, year1);
            // Nothing is deleted when the lookup finds no file. Otherwise the path is mapped back
            // to disk with the same file name appended.
            if (path != null)
            {
                System.IO.File.Delete(CommonController.GetServerMapPath(path + string.Format("{0}-Tax-{1}.pdf", mDbName, emp_t_code)));
            }
        }

        private void SetDownloadLink(string emp_t_code, FileUploder objFileUploader, int year1)
        {
            string path = GetTaxProjectionFolder(emp_t_code, year1);
            if (path != null)
            {
                objFileUploader.userFileName = string.Format("{0}-Tax-{1}.pdf", mDbName, emp_t_code);
                // The saved name equals the user name because the generated file keeps its own
                // name.
                objFileUploader.savedFileName = objFileUploader.userFileName;
                objFileUploader.uploadPath = path;
            }
            else
            {
                // The fields are set to empty strings rather than left alone, so no earlier value
                // stays on the object when there is no file.
                objFileUploader.userFileName = string.Empty;
                objFileUploader.savedFileName = string.Empty;
                objFileUploader.uploadPath = string.Empty;
            }
        }

        #endregion

        #region Projection tables

        /// <summary>
        /// The tax projection of one employee as an HTML table (id and name of the table as given):
        /// the salary heads (actual, projected, total), then the way from gross salary to the tax
        /// payable and the balance per month. Without NegativeTax a negative balance shows as 0.
        /// </summary>
        public string PrintTaxProjectionData(string id, string name, TaxProjection obj, int frommy, string MadeOrDec, bool NegativeTax)
        {
            StringBuilder sb = new StringBuilder();
            // The id and name are attribute-encoded and data text is HTML-encoded. The fixed row
            // labels further down are written as they are.
            sb.AppendFormat("<table id='{0}' name='{1}' class='table table-bordered'>", HttpUtility.HtmlAttributeEncode(id), HttpUtility.HtmlAttributeEncode(name));
            // Only "M" reads as Made; any other value, including null, shows Declared.
            sb.AppendFormat("<tr><th colspan='4'>Tax Projection {0}-{1} ({2})</th></tr>", obj.year1, obj.year2, MadeOrDec == "M" ? "Made" : "Declared");
            if (obj.objEmployee != null)
            {
                sb.AppendFormat("<tr><td colspan='4'>{0} - {1}</td></tr>", HttpUtility.HtmlEncode(obj.objEmployee.emp_t_code), HttpUtility.HtmlEncode(obj.objEmployee.emp_name));
            }
            sb.Append("<tr><th>Particulars</th><th>Actual</th><th>Projected</th><th>Total</th></tr>");
            // A null AllowList yields no head rows instead of an exception.
            foreach (HeadList head in obj.AllowList ?? new List<HeadList>())
            {
                // No format provider is passed, so the 0.00 amounts use the current culture's
                // decimal separator.
                sb.AppendFormat("<tr><td>{0}</td><td>{1:0.00}</td><td>{2:0.00}</td><td>{3:0.00}</td></tr>", HttpUtility.HtmlEncode(head.col_name), head.ActualAmount, head.ProjAmount, head.TotalAmount);
            }

            double balance = obj.BalanceTaxAmt, monthly = obj.MonthlyBalanceTax;
            // The clamp affects only what is printed. With NegativeTax false, a balance of -1500
            // prints as 0.00, and obj keeps -1500.
            if (!NegativeTax)
            {
                balance = Math.Max(0, balance);
                monthly = Math.Max(0, monthly);
            }
            // Rows print in this fixed order. When objIncomeTaxComp is null, the tax, surcharge
            // and cess rows show 0 instead of failing.
            List<KeyValuePair<string, double>> rows = new List<KeyValuePair<string, double>>
            {
                new KeyValuePair<string, double>("Gross Salary", obj.GrossSalary),
                new KeyValuePair<string, double>("Perquisites", obj.TotalPerks),
                new KeyValuePair<string, double>("Exemptions", obj.Exemption),
                new KeyValuePair<string, double>("HRA Exemption", obj.HRAExemption),
                new KeyValuePair<string, double>("Standard Deduction", obj.StandardDeduction),
                new KeyValuePair<string, double>("Professional Tax", obj.PTTotal),
                new KeyValuePair<string, double>("Taxable Salary", obj.TaxableSalary),
                new KeyValuePair<string, double>("Loss from House Property", obj.LossFromHouseProperty),
                new KeyValuePair<string, double>("Deductions under Chapter VI-A", obj.Deduction6A),
                new KeyValuePair<string, double>("Taxable Income", obj.TaxableIncome),
                new KeyValuePair<string, double>("Tax on Income", obj.objIncomeTaxComp != null ? obj.objIncomeTaxComp.TaxAmt : 0),
                new KeyValuePair<string, double>("Rebate", obj.Rebate),
                new KeyValuePair<string, double>("Surcharge", obj.objIncomeTaxComp != null ? obj.objIncomeTaxComp.SurchargeAmt : 0),
                new KeyValuePair<string, double>("Cess", obj.objIncomeTaxComp != null ? obj.objIncomeTaxComp.TotalCessAmt : 0),
                new KeyValuePair<string, double>("Relief u/s 89", obj.ReliefSec89),
                new KeyValuePair<string, double>("Total Tax Payable", obj.TotalTaxPayableAmt),
                new KeyValuePair<string, double>("TDS Deducted", obj.TDSDeducted),
                new KeyValuePair<string, double>("TDS on Other Income", obj.TDSOnOtherIncome),
                new KeyValuePair<string, double>("Balance Tax", balance),
                new KeyValuePair<string, double>("Tax per Month", monthly)
            };
            foreach (KeyValuePair<string, double> row in rows)
            {
                // The label spans three columns, so each amount lines up under the Total heading
                // of the head rows.
                sb.AppendFormat("<tr><td colspan='3'>{0}</td><td>{1:0.00}</td></tr>", row.Key, row.Value);
            }
            sb.Append("</table>");
            return sb.ToString();
        }

        /// <summary>
        /// The income tax computation of one employee as an HTML table: taxable income, tax,
        /// surcharge, cess, rebate, tax payable, balance liability and the TDS of each month.
        /// </summary>
        public string PrintTaxComputationData(string id, string name, TaxProjection obj, int frommy, string MadeOrDec, bool NegativeTax)
        {
            // A null computation is replaced by a fresh IncomeTaxComp so the table still renders,
            // showing whatever that object holds by default.
            IncomeTaxComp comp = obj.objIncomeTaxComp ?? new IncomeTaxComp();
            // This uses the same rule as the projection table, applied to BalTaxLiability: with
            // NegativeTax false, -200 shows as 0.00.
            double balance = NegativeTax ? comp.BalTaxLiability : Math.Max(0, comp.BalTaxLiability);
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<table id='{0}' name='{1}' class='table table-bordered'>", HttpUtility.HtmlAttributeEncode(id), HttpUtility.HtmlAttributeEncode(name));
            sb.AppendFormat("<tr><th colspan='2'>Tax Computation {0}-{1}</th></tr>", obj.year1, obj.year2);
            if (obj.objEmployee != null)
            {
                sb.AppendFormat("<tr><td colspan='2'>{0} - {1}</td></tr>", HttpUtility.HtmlEncode(obj.objEmployee.emp_t_code), HttpUtility.HtmlEncode(obj.objEmployee.emp_name));
            }
            sb.AppendFormat("<tr><td>Taxable Income</td><td>{0:0.00}</td></tr>", obj.TaxableIncome);
            sb.AppendFormat("<tr><td>Tax</td><td>{0:0.00}</td></tr>", comp.TaxAmt);
            // Rates are printed as they are; only the amounts are fixed to two decimals.
            sb.AppendFormat("<tr><td>Surcharge ({0}%)</td><td>{1:0.00}</td></tr>", comp.SurchargeRate, comp.SurchargeAmt);
            sb.AppendFormat("<tr><td>Cess ({0}%)</td><td>{1:0.00}</td></tr>", comp.CessRate, comp.TotalCessAmt);
            sb.AppendFormat("<tr><td>Rebate</td><td>{0:0.00}</td></tr>", comp.RebateAmt);
            sb.AppendFormat("<tr><td>Total Tax Payable</td><td>{0:0.00}</td></tr>", comp.TotalTaxPayableAmt);
            sb.AppendFormat("<tr><td>Balance Tax Liability</td><td>{0:0.00}</td></tr>", balance);
            // There is one row per TDSMonthly entry, in the dictionary's enumeration order. A null
            // dictionary gives no rows.
            foreach (KeyValuePair<string, double> month in comp.TDSMonthly ?? new Dictionary<string, double>())
            {
                sb.AppendFormat("<tr><td>TDS {0}</td><td>{1:0.00}</td></tr>", HttpUtility.HtmlEncode(month.Key), month.Value);
            }
            sb.Append("</table>");
            return sb.ToString();
        }

        #endregion
    }
}
