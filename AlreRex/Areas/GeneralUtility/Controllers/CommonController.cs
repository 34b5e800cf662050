using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Configuration;
using System.Web.Hosting;
using System.Web.Mvc;
using SylaTec;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DaldeNix.BLL;
using AlreRex.Models;

namespace AlreRex.Areas.GeneralUtility.Controllers
{
    /// <summary>
    /// What the screens share: the folders under the application where templates are read and
    /// files are uploaded or generated, drop-down lists, and small checks.
    /// </summary>
    public class CommonController : Controller
    {
        #region Paths under the application's folder

        // Templates shipped with the application
        public const string paySlipTemplatePath = "~/Templates/PaySlip/";
        public const string suppaySlipTemplatePath = "~/Templates/SupplementaryPaySlip/";
        public const string yearlypaySlipTemplatePath = "~/Templates/YearlyPaySlip/";
        public const string arrpaySlipTemplatePath = "~/Templates/ArrearsPaySlip/";
        public const string empCTCTemplatePath = "~/Templates/EmpCTC/";
        public const string empCTCTemplateTabularPath = "~/Templates/EmpCTCTabular/";
        public const string finalSettlementTemplatePath = "~/Templates/FinalSettlement/";
        public const string taxProjectionTemplatePath = "~/Templates/TaxProjection/";
        public const string Form12BAATemplatePath = "~/Templates/Form12BAA/";
        public const string LetterWritingTemplatePath = "~/Templates/LetterWriting/";
        public const string DocxBuilderTemplatePath = "~/Templates/DocxBuilder/";
        public const string ImportSampleFilePath = "~/Templates/ImportSample/";
        public const string EmailTemplatePath = "~/Templates/Email";
        public const string empCTCEmailTemplatePath = "~/Templates/Email/EmpCTC/";
        public const string fnfEmailTemplatePath = "~/Templates/Email/FinalSettlement/";

        // Files the users upload
        public const string UploadPath = "~/Uploads/";
        public const string CompanyFileUploadPath = "~/Uploads/CompanyLogo/";
        public const string BBCIFileUploadPath = "~/Uploads/BBCI/";
        public const string EmployeeCovidCertiPath = "~/Uploads/CovidCertificate/";
        public const string paySlipImportPath = "~/Uploads/Import/PaySlip/";
        public const string suppaySlipsImportPath = "~/Uploads/Import/Supplementary/";
        public const string suppayEmployeeUploadPath = "~/Uploads/Import/SupplementaryEmployee/";
        public const string SalaryStructurePath = "~/Uploads/Import/SalaryStructure/";
        public const string taxProjectionImportFileUploadPath = "~/Uploads/Import/TaxProjection/";
        public const string JVJSONPath = "~/Uploads/JV/";

        // Files the application writes
        public const string paySlipGenratePath = "~/Generated/PaySlip/";
        public const string empCTCGenratePath = "~/Generated/EmpCTC/";
        public const string FinalSettlementGenratePath = "~/Generated/FinalSettlement/";
        public const string taxProjectionGenratePath = "~/Generated/TaxProjection/";
        public const string Form12BAAGenratePath = "~/Generated/Form12BAA/";
        public const string salaryPayment = "~/Generated/SalaryPayment/";
        public const string commonZipPath = "~/Generated/Zip/";
        public const string CompanyTransferErrFilePath = "~/Generated/ErrorLog/CompanyTransfer/";
        public const string FinalSettlementErrFilePath = "~/Generated/ErrorLog/FinalSettlement/";
        public const string SalaryStructureErrorLogPath = "~/Generated/ErrorLog/SalaryStructure/";

        #endregion

        #region Paths

        /// <summary>
        /// Physical path of a path under the application ("~/...").
        /// </summary>
        public static string GetServerMapPath(string path)
        {
            return HostingEnvironment.MapPath(path);
        }

        /// <summary>
        /// A path as it may be put in a page (a link, an option value); DecodePath reverses it.
        /// </summary>
        public static string EncodePath(string path)
        {
            return HttpUtility.UrlPathEncode(path);
        }

        public static string DecodePath(string path)
        {
            return HttpUtility.UrlDecode(path);
        }

        /// <summary>
        /// Full address of a path under the application, e.g. "Templates/PaySlip/Format1.html" or
        /// "/Uploads/CompanyLogo/" (for the images and styles of a page turned into a PDF).
        /// </summary>
        public static string GetFullPath(string path)
        {
            return System.Web.HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority) + VirtualPathUtility.ToAbsolute("~/" + DecodePath(path).TrimStart('/'));
        }

        /// <summary>
        /// The upload folder of the given kind, e.g. "CompanyLogo/" gives "~/Uploads/CompanyLogo/";
        /// the folder is made when asked for.
        /// </summary>
        public static string GetFinalPath(string folderName, bool createFolder = true)
        {
            string path = UploadPath + folderName;
            if (createFolder)
            {
                Directory.CreateDirectory(GetServerMapPath(path));
            }
            return path;
        }

        /// <summary>
        /// The module paths are the constants above; nothing more to set.
        /// </summary>
        public static void SetDicModulePath()
        {
        }

        #endregion

        #region Drop-down lists

        /// <summary>
        /// The constant values (ConstMast) of a table's field, e.g. ("EMPINFO", "SEX").
        /// </summary>
        public static SelectList FillConstMasterDropDown(string tabName, string fieldName, object selectedValue = null)
        {
            ConstantMasterManager objConstantMasterManager = new ConstantMasterManager(GetSpineUserIdentity());
            List<ConstantMaster> lstConstantMaster = objConstantMasterManager.GetList(tabName, fieldName) ?? new List<ConstantMaster>();
            return new SelectList(lstConstantMaster, "ItemVal", "ItemText", selectedValue);
        }

        public static SelectList FillVaccineConstDropDown(string selectedValue)
        {
            return FillConstMasterDropDown("EMPINFO", "VaccineName", selectedValue);
        }

        /// <summary>
        /// The salary months, e.g. value 202404 shown as "Apr - 2024".
        /// </summary>
        public static SelectList FillMonthsDropDown(int selectedMnthYear)
        {
            SalaryMonthManager objSalaryMonthManager = new SalaryMonthManager(GetSpineUserIdentity());
            List<SalaryMonth> lstSalaryMonth = objSalaryMonthManager.GetList() ?? new List<SalaryMonth>();
            return new SelectList(lstSalaryMonth, "mnth_year", "mnth_year_name", selectedMnthYear);
        }

        /// <summary>
        /// The processed salary months (with supplementary or arrears months when asked); null when
        /// they cannot be read.
        /// </summary>
        public static SelectList FillProcessedMonthsDropDown(int active, bool AddSupplimentryMonth, bool showOnlyProcessedMonths, int payslipType)
        {
            SalaryMonthManager objSalaryMonthManager = new SalaryMonthManager(GetSpineUserIdentity());
            List<SalaryMonth> lstSalaryMonth = objSalaryMonthManager.GetProcessedMnthList(AddSupplimentryMonth, showOnlyProcessedMonths, payslipType);
            if (lstSalaryMonth == null)
                return null;
            return new SelectList(lstSalaryMonth, "mnth_year", "mnth_year_name", active);
        }

        public static SelectList FillProcessedMonthsDropDown(int active, bool AddSupplimentryMonth, bool showOnlyProcessedMonths, PayslipType payslipType)
        {
            return FillProcessedMonthsDropDown(active, AddSupplimentryMonth, showOnlyProcessedMonths, (int)payslipType);
        }

        /// <summary>
        /// January to December, value 1 to 12.
        /// </summary>
        public static List<SelectListItem> ListMonths()
        {
            return Enumerable.Range(1, 12).Select(x => new SelectListItem { Value = x.ToString(), Text = CommonFunctions.GetMonthName(x, "MMMM") }).ToList();
        }

        public static SelectList GetMonths(int selectedMonth)
        {
            return new SelectList(ListMonths(), "Value", "Text", selectedMonth);
        }

        #endregion

        #region Messages

        /// <summary>
        /// Keeps the message of a record that was not deleted.
        /// </summary>
        public static void LogDeleteMsg(string msg, List<string> lstMsg)
        {
            if (!string.IsNullOrEmpty(msg))
            {
                lstMsg.Add(msg);
            }
        }

        /// <summary>
        /// Tells the user that the records were deleted, or why some were not.
        /// </summary>
        public static void ToastDeleteMsg(List<string> lstMsg, Controller controller)
        {
            if (lstMsg.Count == 0)
                controller.AddToastMessage("Success", SylaTec.Properties.Resources.DeleteSuccess, ToastType.Success);
            else
                controller.AddToastMessage("Error", string.Join("<br/>", lstMsg), ToastType.Error);
        }

        #endregion

        #region Checks

        /// <summary>
        /// The licence data of the signed-in user's key; when the key does not validate, its fields
        /// keep their defaults.
        /// </summary>
        public static SpineEssData.SpineEssData ReturnEssData()
        {
            SpineEssData.SpineEssData objSpineEssData = new SpineEssData.SpineEssData();
            objSpineEssData.ValidateWebPay(GetSpineUserIdentity().UserKey);
            return objSpineEssData;
        }

        /// <summary>
        /// A process may run while no upgrade of the database is running.
        /// </summary>
        public static bool AllowToRun()
        {
            return !CommonFunctions.IsUpgradeStarted;
        }

        /// <summary>
        /// An upgrade may start while no other is running.
        /// </summary>
        public static bool AllowUpgrade()
        {
            return !CommonFunctions.IsUpgradeStarted;
        }

        /// <summary>
        /// Processing needs a valid licence that is not view only.
        /// </summary>
        public static bool AllowProcess(int mnth_year, SpineUserIdentity objSpineUserIdentity, ref string msg)
        {
            SpineEssData.SpineEssData objSpineEssData = new SpineEssData.SpineEssData();
            if (!objSpineEssData.ValidateWebPay(objSpineUserIdentity.UserKey))
            {
                msg = "Invalid license key !!";
                return false;
            }
            if (objSpineEssData.DonotAllowProcess)
            {
                msg = "Can not process, You are on view only mode.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compares an OTP with the one kept in the session for the same use.
        /// </summary>
        public static bool ValidateOTP(string otp, string usedFor)
        {
            string sessionOTP = Convert.ToString(System.Web.HttpContext.Current.Session["OTP" + usedFor]);
            return sessionOTP != string.Empty && sessionOTP == otp;
        }

        /// <summary>
        /// Makes a one-time password for a use of a screen (usedFor), keeps it in the session where
        /// ValidateOTP compares it, and sends it by SMS to the signed-in user's mobile number.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult SendOTP(string usedFor)
        {
            SpineUserIdentity objSpineUserIdentity = GetSpineUserIdentity();
            string mobile = objSpineUserIdentity == null ? null : new SpinePayCommon.BLL.UserSpineManager(objSpineUserIdentity).GetItem(objSpineUserIdentity.UserId)?.Mobile;
            if (string.IsNullOrWhiteSpace(mobile))
                return Json(new { status = false, msg = "No mobile number is set for the user" });
            string otp = new Random().Next(100000, 1000000).ToString();
            Session["OTP" + usedFor] = otp;
            bool sent = SpineSMS.SendSMS(mobile, string.Format("{0} is your OTP to confirm {1}.", otp, usedFor));
            return Json(new { status = sent, msg = sent ? "The OTP is sent to your mobile" : "The OTP could not be sent" });
        }

        /// <summary>
        /// Adds or sets an appSettings key in Web.config.
        /// </summary>
        public static void AddKeyInAppSettings(string key, string value)
        {
            Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
            if (config.AppSettings.Settings[key] == null)
                config.AppSettings.Settings.Add(key, value);
            else
                config.AppSettings.Settings[key].Value = value;
            config.Save();
        }

        #endregion

        #region Upload

        /// <summary>
        /// Saves a file chosen on a screen (~/Views/Shared/_FileUploder.cshtml) into the upload folder
        /// that the screen's FileUploder names, and answers the saved name that the screen's import reads.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public JsonResult UploadFile(HttpPostedFileBase file, FileUploder objFileUploder)
        {
            string path = objFileUploder.uploadPath ?? "";
            string extension = file == null ? "" : Path.GetExtension(file.FileName).ToLower();
            if (GetSpineUserIdentity() == null || file == null || !path.StartsWith(UploadPath) || path.Contains(".."))
                return Json(new { status = false, msg = "Invalid request" });
            if (!string.IsNullOrEmpty(objFileUploder.AcceptedExtensions) && !objFileUploder.AcceptedExtensions.ToLower().Split(',').Contains(extension))
                return Json(new { status = false, msg = "Only " + objFileUploder.AcceptedExtensions + " files can be uploaded" });

            Directory.CreateDirectory(GetServerMapPath(path));
            objFileUploder.userFileName = Path.GetFileName(file.FileName);
            objFileUploder.savedFileName = DateTime.Now.ToString("yyyyMMddHHmmssfff") + extension;
            file.SaveAs(Path.Combine(GetServerMapPath(path), objFileUploder.savedFileName));
            return Json(new { status = true, objFileUploder.savedFileName, objFileUploder.userFileName });
        }

        #endregion

        private static SpineUserIdentity GetSpineUserIdentity()
        {
            return Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);
        }
    }
}
