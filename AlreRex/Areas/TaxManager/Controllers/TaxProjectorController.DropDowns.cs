/*
 * Fills the ViewBag with what the tax projection page needs before it renders: month ranges, a
 * projection-mode list limited by menu rights, HTML template choices read from disk with the saved
 * template preselected, email template settings, flags from the TaxProjection setup rows, a fixed
 * column list, a file uploader and a default TDS rate. It reads objSpineUserIdentity,
 * taxProjectionTemplatePath, ImportFileUploadPath and ViewBag.MenuRights from elsewhere in the
 * class. ViewBag.MenuRights must therefore be set before this runs. Most setup flags are stored as
 * the strings "true" or "false", while ConsiderTDSRate is stored as a number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using FarPoint.Mvc.Spread;
using Newtonsoft.Json;
using SylaTec;


namespace AlreRex.Areas.TaxManager.Controllers
{
    public partial class TaxProjectorController : Controller
    {
        /// <summary>
        /// FromMonth comes from GetMonths(4) and ToMonth from selectedMonth, unless the later
        /// web-pay branch replaces both.
        /// </summary>
        private void FillDropdown(int selectedMonth = 3)
        {
            var objSpineEss = new SpineEssData.SpineEssData();
            ViewBag.FromMonth = AlreRex.Areas.GeneralUtility.Controllers.CommonController.GetMonths(4);
            ViewBag.ToMonth = AlreRex.Areas.GeneralUtility.Controllers.CommonController.GetMonths(selectedMonth);

            // Month overrides and ShowFormat2 are set only when ValidateWebPay passes for the
            // current user; otherwise ShowFormat2 is never assigned here.
            if (objSpineEss.ValidateWebPay(objSpineUserIdentity.UserKey))
            {
                if (objSpineEss.TaxFebtoMarch)
                {
                    ViewBag.FromMonth = AlreRex.Areas.GeneralUtility.Controllers.CommonController.GetMonths(3);
                    ViewBag.ToMonth = AlreRex.Areas.GeneralUtility.Controllers.CommonController.GetMonths(2);
                }
                ViewBag.ShowFormat2 = false;
                if (objSpineEss.TaxProjEnableFormat2)
                {
                    // The ternary becomes 1 or 0 and is compared with 1, so ShowFormat2 is true
                    // only when Format2 is enabled and TaxFebtoMarch is false.
                    ViewBag.ShowFormat2 = Convert.ToInt16(objSpineEss.TaxFebtoMarch == false ? 1 : 0).Equals(1);
                }
            }
            var lstviewtax = new List<SelectListItem>();
            // The placeholder has an empty Value, so a form that posts it sends no mode.
            lstviewtax.Add(new SelectListItem() { Text = "Select", Value = "" });
            lstviewtax.Add(new SelectListItem() { Text = "Show Tax Projection from already generated tax projection data", Value = "1" });
            // The generate option, value "2", is offered only to users with add or edit rights;
            // others can only view existing projection data.
            if (ViewBag.MenuRights.AllowAdd == 1 || ViewBag.MenuRights.AllowEdit == 1)
            {
                lstviewtax.Add(new SelectListItem() { Text = "Generate Tax Projection with latest data available", Value = "2" });
            }
            ViewBag.TaxProjectionAsPer = lstviewtax;

            var objManager = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
            SpinePayCommon.BO.TemplateMaster objItemTem = objManager.GetItemTemplateMaster(SpinePayCommon.BO.TemplateModules.CompanyTaxProjection, "");
            List<SelectListItem> lstTem = new List<SelectListItem>();
            // If the template folder is missing, htmlTemplate becomes an empty list and nothing is
            // preselected.
            if (Directory.Exists(AlreRex.Areas.GeneralUtility.Controllers.CommonController.GetServerMapPath(taxProjectionTemplatePath)))
            {
                String[] files = Directory.GetFiles(AlreRex.Areas.GeneralUtility.Controllers.CommonController.GetServerMapPath(taxProjectionTemplatePath), "*.html");
                Boolean IsSel = false;
                if (files != null)
                {
                    foreach (var item in files)
                    {
                        FileInfo objFInfo = new FileInfo(item);
                        IsSel = false;
                        // Matching uses the exact file name, including the .html extension, and
                        // compares case-sensitively. For example, a saved name "Std.html" selects
                        // file Std.html, which is shown as "Std".
                        if (objItemTem != null && Convert.ToString(objItemTem.DataTemplateName ?? "").Trim() != string.Empty)
                        {
                            if (objFInfo.Name == Convert.ToString(objItemTem.DataTemplateName ?? "").Trim())
                            {
                                IsSel = true;
                            }
                        }
                        // The Value is the encoded relative path, with the leading "~/" turned
                        // into "../" before encoding.
                        lstTem.Add(new SelectListItem { Text = Path.GetFileNameWithoutExtension(objFInfo.Name), Value = AlreRex.Areas.GeneralUtility.Controllers.CommonController.EncodePath(taxProjectionTemplatePath.Replace("~/", "../") + objFInfo.Name), Selected = IsSel });
                    }
                }
            }
            ViewBag.htmlTemplate = lstTem;

            // emailTemplate and IsPassReq are left unset when there is no saved template or its
            // email template is blank.
            if (objItemTem != null && Convert.ToString(objItemTem.EmailTemplate ?? "").Trim() != string.Empty)
            {
                ViewBag.emailTemplate = Convert.ToString(objItemTem.EmailTemplate ?? "").Trim();
                ViewBag.IsPassReq = objItemTem.IsPassReq;
            }

            var objSetUp = objManager.GetList("TaxProjection", false);
            // Setup types are compared in lowercase, and only the first matching row is read. Its
            // value must be exactly "1" to give "true"; a missing row gives "false".
            if (objSetUp.Where(x => Convert.ToString(x.SetupType ?? "").ToLower() == "showrefundcol").Select(x => x.SetupValue).FirstOrDefault() == "1")
            {
                ViewBag.showRefundCol = "true";
            }
            else
            {
                ViewBag.showRefundCol = "false";
            }

            if (objSetUp.Where(x => Convert.ToString(x.SetupType ?? "").ToLower() == "averagemthdcalctds").Select(x => x.SetupValue).FirstOrDefault() == "1")
            {
                ViewBag.AverageMthdCalcTDS = "true";
            }
            else
            {
                ViewBag.AverageMthdCalcTDS = "false";
            }

            // Left employees are always hidden from this page.
            ViewBag.ShowLeftEmp = false;

            // A missing Form16 HRAExemption item leaves HRAExemption null rather than throwing.
            ViewBag.HRAExemption = objManager.GetItem("Form16", "HRAExemption")?.SetupValue;

            // The grid always offers these two columns: employee code as text and TDS rate as a
            // number.
            List<SpinePayCommon.BO.PageField> lstCol = new List<SpinePayCommon.BO.PageField>();
            lstCol.Add(new SpinePayCommon.BO.PageField()
            {
                FieldName = "emp_t_code",
                FieldCaption = "Code",
                TabName = "empinfo",
                objFieldType = new SpinePayCommon.BO.FieldType
                {
                    UserDisplayName = "Text",
                    FieldTypeName = "System.String"
                },
                FieldSize = "10"
            });
            lstCol.Add(new SpinePayCommon.BO.PageField()
            {
                FieldName = "tdsRate",
                FieldCaption = "TDS Rate",
                TabName = "",
                objFieldType = new SpinePayCommon.BO.FieldType
                {
                    UserDisplayName = "Number",
                    FieldTypeName = "System.Double"
                }
            });
            ViewBag.ColumnList = lstCol;

            if (objSetUp.Where(x => Convert.ToString(x.SetupType ?? "").ToLower() == "showgrossup").Select(x => x.SetupValue).FirstOrDefault() == "1")
            {
                ViewBag.Showgrossup = "true";
            }
            else
            {
                ViewBag.Showgrossup = "false";
            }

            var objFU = new DraroTro.BO.FileUploder();
            objFU.uploadPath = ImportFileUploadPath;
            objFU.AcceptedExtensions = ".txt,.csv";
            ViewBag.fileUploader = objFU;

            // Val parses the leading number of the setting, so a missing, empty or non-numeric
            // value yields 0.
            ViewBag.ConsiderTDSRate = Microsoft.VisualBasic.Conversion.Val(objSetUp?.Where(x => Convert.ToString(x.SetupType ?? "").ToLower() == "ConsiderTDSRate".ToLower()).Select(x => x.SetupValue)?.FirstOrDefault() ?? "");
            // A zero rate falls back to 20. For example, a missing setting gives 0 and then 20,
            // while "10" stays 10.
            ViewBag.ConsiderTDSRate = (ViewBag.ConsiderTDSRate == 0) ? 20 : ViewBag.ConsiderTDSRate;
        }
    }
}
