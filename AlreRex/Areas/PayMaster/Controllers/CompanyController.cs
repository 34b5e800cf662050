/*
 * Manages company records in an MVC area, covering list, add, edit, view and delete, along with
 * logo uploads and statutory document files that are stored on disk under names prefixed by the
 * company code. The constructor restores the user identity from session, and every manager created
 * later is built from that identity. Add and Edit posts first rename any BBCI document
 * (SetAttachment) and then call SaveData, which blanks inactive fields, saves, removes a replaced
 * logo and refreshes the default company in session. When a save fails, the dropdowns are refilled
 * and the shared "Add" view is shown again, the same view Edit and Details use. objCompanyManager
 * is a field that the helpers overwrite, and GetLiveEmployeeCountCompanyWise reads it, so it has
 * to run after a helper has set it.
 */
#region Using

using AlreRex.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using SylaTec;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DraroTro.BO;
using System.Reflection;
using System.IO;
using AlreRex.Areas.GeneralUtility.Controllers;
using SpineEssData;
using Microsoft.VisualBasic;

#endregion
namespace AlreRex.Areas.PayMaster.Controllers
{
    public class CompanyController : Controller
    {
        #region Declaration
        /// <summary>
        /// Per-request working state: objCompany holds the record shown by Add, Edit and Details;
        /// objCompanyManager is replaced with a new instance by GetList, GetDetails, SaveData, Add
        /// and Delete.
        /// </summary>
        Company objCompany = null;
        CompanyManager objCompanyManager = null;
        PageFieldManager objPageFieldManager = null;
        SpineUserIdentity objSpineUserIdentity = null;
        List<PageField> lstPageField = null;
        /// <summary>
        /// fileUploadPath and statutoryUploadPath come from the same CommonController value, so
        /// logos and statutory documents share one folder and differ only by file name prefix.
        /// </summary>
        string fileUploadPath = CommonController.CompanyFileUploadPath;
        string bbciFileUploadPath = CommonController.BBCIFileUploadPath;
        string statutoryUploadPath = CommonController.CompanyFileUploadPath;

        /// <summary>
        /// Each suffix is appended to CompCode to form the file names FillStatutoryAttachment
        /// matches; for example, CompCode "C01" with "_PAN" matches a file whose path contains
        /// "C01_PAN". The suffix is also passed to the upload widget as its fileNameSuffix.
        /// </summary>
        string panSuffix = "_PAN";
        string tanSuffix = "_TAN";
        string ehsSuffix = "_EHS";
        string esicSuffix = "_ESIC";
        string pfSuffix = "_PF";
        string ptregSuffix = "_PTReg";
        string gstSuffix = "_GST";
        string msmeSuffix = "_MSME";

        /// <summary>
        /// These are comma-separated lists of extensions with leading dots; UploadLogo splits its
        /// list on commas and compares case-insensitively, so ".PNG" is accepted and ".bmp" is
        /// rejected.
        /// </summary>
        string acceptExtension = ".png,.jpg,.jpeg,.pdf";
        string logoAcceptExtension = ".png,.jpg,.jpeg,.gif";
        #endregion
        #region Constructor

        public CompanyController()
        {
            // The session key is a fixed prefix plus the session id. If that entry is absent,
            // objSpineUserIdentity stays null and no title or upload path is placed in ViewBag.
            if (System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = SylaTec.Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);
                // Turns the app-relative "~/" prefix into "../../" so the view can reach uploaded
                // files through a relative URL.
                ViewBag.fileUploadPath = fileUploadPath.Replace("~/", "../../");
                UserPageManager objUserPageManager = new UserPageManager(objSpineUserIdentity);
                // MODULENAME is set through the type name, so this value is static and shared by
                // every CompanyManager instance.
                CompanyManager.MODULENAME = objUserPageManager.GetPageHeader("user_info");
                ViewBag.Title = Models.General.SetTitle(CompanyManager.MODULENAME, System.Web.HttpContext.Current.Request.RequestContext.RouteData.GetRequiredString("action"));
                CommonController.SetDicModulePath();
            }
        }

        #endregion
        #region Method
        public JsonResult GethdnCtrls()
        {
            return Json(new { Success = true, hdnCtrls = GethdnCtrlsList() }, JsonRequestBehavior.AllowGet);
        }
        [MenuAccessFilter(UserAction.View, (int)SpineEnums.MenuName.Company)]
        public ActionResult List()
        {
            // The flag is set only when "config" is exactly "Y"; any other value, or no query
            // string, leaves BackToConfig unset.
            if (HttpContext.Request.QueryString.Count > 0)
            {
                if (HttpContext.Request.QueryString["config"] == "Y")
                {
                    ViewBag.BackToConfig = true;
                }
            }
            // This Company has a null CompCode, so string.Format turns the search pattern into
            // "_*.*". It exists only to fill the ViewBag upload widgets for the list view.
            Company objCompany = new Company();
            FillStatutoryAttachment(objCompany);

            return View(GetList());
        }
        [MenuAccessFilter(UserAction.Add, (int)SpineEnums.MenuName.Company)]
        public ActionResult Add()
        {
            objCompanyManager = new CompanyManager(objSpineUserIdentity);
            // A null result means the user key could not be validated, and adding is refused
            // before any license count is checked.
            SpineEssData.SpineEssData obj = Models.General.GetEssData(objSpineUserIdentity.UserKey);
            if (obj == null)
            {
                this.AddToastMessage("Error", "Validate to failed your key. Your application may not function properly", ToastType.Error);
                return RedirectToAction("List");
            }
            // Counts companies with IsRetire 0 against the licensed limit; for example, 3 active
            // companies and NoOfSubCompany 3 gives 3 >= 3, which blocks the add.
            int cnt = Convert.ToInt32(Conversion.Val(objCompanyManager.GetCompanyAllDataList()?.Where(a => a.IsRetire == 0)?.ToList()?.Count));
            if (cnt >= obj.NoOfSubCompany)
            {
                this.AddToastMessage("Error", "Number of licensed sub company(s) utilized.", ToastType.Error);
                return RedirectToAction("List");
            }
            // The new record is pre-filled with the manager's upgrade version and next company
            // code; logo and attachment file names are later derived from CompCode.
            objCompany = new Company()
            {
                UpgradeVersion = objCompanyManager.GetUpgradeVersion(),
                CompCode = objCompanyManager.GetMaxCompCode()
            };
            FillBankDropDown();
            FillDropDown(objCompany);
            return View(objCompany);
        }

        [ValidateAntiForgeryToken]
        [HttpPost]
        [MenuAccessFilter(UserAction.Add, (int)SpineEnums.MenuName.Company)]
        public ActionResult Add(Company obj)
        {
            // SetAttachment runs before SaveData so the renamed BBCI file name is the value that
            // gets saved.
            SetAttachment(obj);
            if (SaveData(obj))
            {
                return RedirectToAction("List");
            }
            else
            {
                FillBankDropDown(obj.BankId);
                FillDropDown(obj);
                // CompId is reset to 0 before the form is shown again, so the redisplayed add form
                // carries no id from the failed save.
                obj.CompId = 0;
                return View(obj);
            }
        }

        [MenuAccessFilter(UserAction.Edit, (int)SpineEnums.MenuName.Company)]
        public ActionResult Edit(int CompId)
        {
            objCompany = GetDetails(CompId);
            FillBankDropDown(objCompany.BankId);
            FillDropDown(objCompany);
            FillStatutoryAttachment(objCompany);
            bool showDeactivateFlag = false;
            // The deactivate option appears only when more than one company exists; with a single
            // company the flag stays false.
            if (GetList().Count() > 1)
            {
                showDeactivateFlag = true;
            }
            // GetDetails above has just set objCompanyManager, which
            // GetLiveEmployeeCountCompanyWise depends on.
            ViewBag.ActiveEmployeeCount = Convert.ToInt32(Conversion.Val(GetLiveEmployeeCountCompanyWise(CompId)));
            ViewBag.showDeaactivateFlag = showDeactivateFlag;
            return View("Add", objCompany);
        }
        [MenuAccessFilter(UserAction.Edit, (int)SpineEnums.MenuName.Company)]
        [ValidateAntiForgeryToken]
        [HttpPost]
        public ActionResult Edit(Company obj)
        {
            bool showDeactivateFlag = false;
            if (GetList().Count() > 1)
            {
                showDeactivateFlag = true;
            }
            ViewBag.showDeaactivateFlag = showDeactivateFlag;
            SetAttachment(obj);
            if (SaveData(obj))
            {
                // Deactivation is attempted only after a successful save with IsRetire 1;
                // CompanyDeactivate reports exceptions through a toast, and the redirect to List
                // happens either way.
                if (obj.IsRetire == 1)
                {
                    bool isdeactive = false;
                    isdeactive = CompanyDeactivate(obj);
                }
                return RedirectToAction("List");
            }
            else
            {
                FillBankDropDown(obj.BankId);
                FillDropDown(obj);
                FillStatutoryAttachment(obj);
                return View("Add", obj);
            }
        }
        [MenuAccessFilter(UserAction.View, (int)SpineEnums.MenuName.Company)]
        public ActionResult Details(int CompId)
        {
            bool showDeactivateFlag = false;
            // GetList here also sets objCompanyManager before GetLiveEmployeeCountCompanyWise
            // reads it on the next lines.
            if (GetList().Count() > 1)
            {
                showDeactivateFlag = true;
            }
            ViewBag.ActiveEmployeeCount = Convert.ToInt32(Conversion.Val(GetLiveEmployeeCountCompanyWise(CompId)));
            ViewBag.showDeaactivateFlag = showDeactivateFlag;
            objCompany = GetDetails(CompId);
            FillBankDropDown(objCompany.BankId);
            FillDropDown(objCompany);
            FillStatutoryAttachment(objCompany);
            return View("Add", objCompany);
        }
        [MenuAccessFilter(UserAction.Delete, (int)SpineEnums.MenuName.Company)]
        public ActionResult Delete(List<Company> CompList)
        {
            string msg = string.Empty;
            List<string> lstFail = new List<string>();
            objCompanyManager = new CompanyManager(objSpineUserIdentity);
            // Companies are deleted one at a time. A non-empty message marks a failure, which
            // LogDeleteMsg collects, and a company's statutory files are removed only when its
            // delete returned an empty message.
            foreach (Company obj in CompList)
            {
                msg = Convert.ToString(objCompanyManager.Delete(obj) ?? "").Trim();
                CommonController.LogDeleteMsg(msg, lstFail);
                if (msg == string.Empty)
                {
                    DeleteStatutoryAttachment(obj.CompCode ?? "");
                }

            }
            // Failures are reported through a toast, so the JSON body carries no result data.
            CommonController.ToastDeleteMsg(lstFail, this);
            return Json(JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult UploadLogo(HttpPostedFileBase fileDoc, string compCode)
        {
            try
            {
                if (fileDoc != null)
                {
                    if (fileDoc.ContentLength > 0)
                    {
                        // The name is "Logo_" plus the company code plus the original extension;
                        // for example, code "C01" and file "a.PNG" give "Logo_C01.PNG".
                        string fileName = "Logo_" + compCode + Path.GetExtension(fileDoc.FileName);
                        string path = Path.Combine(CommonController.GetServerMapPath(fileUploadPath), fileName);
                        string Extension = System.IO.Path.GetExtension(fileDoc.FileName);
                        if (!logoAcceptExtension.Split(',').Contains(Extension, StringComparer.OrdinalIgnoreCase))
                        {
                            return Json(new { success = false, name = "Invalid file type." }, JsonRequestBehavior.AllowGet);
                        }
                        // The combined path is resolved and must stay under the upload folder,
                        // because a compCode containing separators and ".." segments could
                        // otherwise resolve somewhere else.
                        if (!IsInsideFolder(CommonController.GetServerMapPath(fileUploadPath), path))
                        {
                            return Json(new { success = false, name = "Invalid file name." }, JsonRequestBehavior.AllowGet);
                        }

                        // The folder is created only after both checks pass, so a rejected upload
                        // leaves the disk untouched.
                        if (!System.IO.Directory.Exists(CommonController.GetServerMapPath(fileUploadPath)))
                        {
                            System.IO.Directory.CreateDirectory(CommonController.GetServerMapPath(fileUploadPath));
                        }
                        fileDoc.SaveAs(path);
                        return Json(new { success = true, name = fileName }, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        return Json(new { success = false, name = "Uploaded File is of zero length." }, JsonRequestBehavior.AllowGet);
                    }
                }
                else
                {
                    return Json(new { success = false, name = "Uploaded File not found." }, JsonRequestBehavior.AllowGet);
                }
            }
            catch (Exception ex)
            {
                // Any exception is returned as its message with success false instead of
                // propagating.
                return Json(new { success = false, name = ex.Message }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// Returns true only when an existing file was deleted. It returns false when there is no
        /// identity, when the name contains any directory part (for example, "sub/Logo_x.png"
        /// reduces to "Logo_x.png", which differs), or when the name lacks the "Logo_" prefix. A
        /// null name makes StartsWith throw, and the catch turns that into false.
        /// </summary>
        public bool DeleteLogo(string fileName)
        {
            try
            {
                bool isDeleted = false;
                if (objSpineUserIdentity == null || Path.GetFileName(fileName) != fileName || !fileName.StartsWith("Logo_", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                string path = Path.Combine(CommonController.GetServerMapPath(fileUploadPath), fileName);
                if (!IsInsideFolder(CommonController.GetServerMapPath(fileUploadPath), path))
                {
                    return false;
                }
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                    isDeleted = true;
                }
                else
                {
                    isDeleted = false;
                }

                return isDeleted;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Builds a Company holding only the code so FillStatutoryAttachment can fill in its
        /// attachment names; any exception yields a null JSON body.
        /// </summary>
        public JsonResult GetCompStatutories(string CompCode)
        {
            try
            {
                Company objCompany = new Company();
                objCompany.CompCode = CompCode;
                FillStatutoryAttachment(objCompany);
                return Json(objCompany, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                return Json(null, JsonRequestBehavior.AllowGet);
            }
        }
        /// <summary>
        /// ESS is treated as enabled only when ValidateWebPay passes and the client is either SaaS
        /// flavour. The count comes from objCompanyManager, which an earlier call must already have
        /// created.
        /// </summary>
        public int GetLiveEmployeeCountCompanyWise(int Compid)
        {
            int activeEmployeeCount = 0;
            SpineEssData.SpineEssData objSpineEssData = new SpineEssData.SpineEssData();
            bool isEssEnabled = false;
            if (objSpineEssData.ValidateWebPay(objSpineUserIdentity.UserKey))
            {
                if (objSpineEssData.isSaasClient || objSpineEssData.isSaasClientOnPremise)
                {
                    isEssEnabled = true;
                }
            }
            return activeEmployeeCount = objCompanyManager.GetLiveEmployeeCountCompanyWise(Compid, isEssEnabled);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Loads field metadata for the page; when the app setup item "CompWiseLetterTemplate"
        /// equals "1", the "compalias" field, matched case-insensitively, is marked mandatory.
        /// </summary>
        private List<PageField> GethdnCtrlsList()
        {
            objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
            List<PageField> data = objPageFieldManager.GetList("user_info", false, false);
            AppSetUpManager appsetupMgr = new AppSetUpManager(objSpineUserIdentity);
            var appLetterType = appsetupMgr.GetItem("Masters", "CompWiseLetterTemplate");
            // A missing setup item gives null here, so the flag is false.
            var flag = appLetterType?.SetupValue == "1" ? true : false;

            if (flag == true)
            {
                data.FirstOrDefault(x => x.FieldName.ToLower() == "compalias").IsMendatory = (int)YesNoEn.Yes;
            }
            return data;
        }
        private IList<Company> GetList()
        {
            objCompanyManager = new CompanyManager(objSpineUserIdentity);
            return objCompanyManager.GetList();
        }
        private Company GetDetails(int id)
        {
            objCompanyManager = new CompanyManager(objSpineUserIdentity);
            return objCompanyManager.GetItem(id);
        }
        private bool SaveData(Company obj)
        {
            try
            {
                // "Logo1_del" carries the previous logo's name. It is deleted only after a
                // successful save, so a failed save keeps the old file on disk.
                string oldLogoName = Convert.ToString(Request.Form["Logo1_del"] ?? "");
                PropertyInfo pInfo = null;
                string result = string.Empty;
                lstPageField = GethdnCtrlsList();
                // Each field with IsActive 0 has its same-named property set to null through
                // reflection, so disabled fields are never saved with posted values; names with no
                // matching property are skipped.
                foreach (PageField item in lstPageField)
                {
                    if (item.IsActive == 0)
                    {
                        pInfo = obj.GetType().GetProperty(item.FieldName);
                        if (pInfo != null)
                        {
                            pInfo.SetValue(obj, null);
                        }
                    }
                }
                objCompanyManager = new CompanyManager(objSpineUserIdentity);
                // An empty result string means success; any other text is an error message shown
                // as a toast.
                result = objCompanyManager.Save(obj, lstPageField);
                if (result == string.Empty)
                {
                    if (oldLogoName != string.Empty)
                    {
                        DeleteLogo(oldLogoName);
                    }
                    // When this company is the default, its name and code are copied into session.
                    if (obj.IsDefault == (int)YesNoEn.Yes)
                    {
                        Session["App_CompName"] = obj.com_name;
                        Session["App_CompCode"] = obj.CompCode;
                    }
                    this.AddToastMessage("Success", SylaTec.Properties.Resources.SaveSuccess, ToastType.Success);
                    return true;
                }
                else
                {
                    this.AddToastMessage("Error", result, ToastType.Error);
                    return false;
                }
            }
            catch (Exception ex)
            {
                this.AddToastMessage("Error", ex.Message, ToastType.Error);
                return false;
            }
        }
        /// <summary>
        /// Only existing companies (CompId &gt; 0) are passed on for deactivation; new records
        /// return false, and exceptions become a toast and false.
        /// </summary>
        private bool CompanyDeactivate(Company obj)
        {
            try
            {
                bool isdeactive = false;
                CompanyManager objcompmanager = new CompanyManager(objSpineUserIdentity);
                if (obj.CompId > 0)
                {
                    return isdeactive = objcompmanager.CompanyDeactivate(obj);
                }
                return false;
            }
            catch (Exception ex)
            {
                this.AddToastMessage("Error", ex.Message, ToastType.Error);
                return false;
            }
        }

        /// <summary>
        /// Each budget flag is true only when its setup item exists, its value is not "0", and the
        /// budget module has a compid field; for example, value "1" without a compid field gives
        /// false. The bank list uses Bankid as value and BankName as text, with bankid preselected.
        /// </summary>
        public void FillBankDropDown(int bankid=0)
        {
            BudgetManager objBudgetManager = new BudgetManager(objSpineUserIdentity);
            bool ismodulehascompidfield = objBudgetManager.IsFieldExists("compid", (int)YesNoEn.No);
            AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            var budgWorkForceCount = objAppSetUpManager.GetItem("Budget", "BudgWorkForceCount");
            if (budgWorkForceCount == null || budgWorkForceCount?.SetupValue == "0" || !ismodulehascompidfield)
            {
                ViewBag.BudgWorkForceCount = false;
            }
            else
            {
                ViewBag.BudgWorkForceCount = true;
            }
            var budgExpenditure = objAppSetUpManager.GetItem("Budget", "BudgExpenditure");
            if (budgExpenditure == null || budgExpenditure?.SetupValue == "0" || !ismodulehascompidfield)
            {
                ViewBag.BudgExpenditure = false;
            }
            else
            {
                ViewBag.BudgExpenditure = true;
            }
            BankManager objbankmanager = new BankManager(objSpineUserIdentity);
            var banklist = objbankmanager.GetList();
            ViewBag.BankId = new SelectList(banklist, "Bankid", "BankName", bankid);

        }
        private void FillDropDown(Company objCompany)
        {
            // Both constant-master lists are sorted by option value before they reach the view.
            ViewBag.BusinessCategory = CommonController.FillConstMasterDropDown("user_info", "BusinessCategory", objCompany.BusinessCategory).OrderBy(x => x.Value);
            ViewBag.OrgType = CommonController.FillConstMasterDropDown("user_info", "OrgType", objCompany.OrgType).OrderBy(x => x.Value);
            // The BBCI widget uses its own folder and document extensions and no name suffix.
            ViewBag.BBCI_Doc = setFileUpload(bbciFileUploadPath, objCompany.BBCI_Doc, ".txt,.pdf,.doc,.docx", string.Empty);
        }
        private void SetAttachment(Company objCompany)
        {
            if (!string.IsNullOrEmpty(objCompany.BBCI_Doc))
            {
                string newFileName = string.Empty;
                // The new name is code, underscore, a 14-digit day-month-year-hour-minute-second
                // stamp taken one second ahead, then the original extension; for example, "C01_"
                // plus the stamp plus ".pdf".
                newFileName = string.Format("{0}_{1}{2}", objCompany.CompCode, DateTime.Now.AddSeconds(1).ToString("ddMMyyyyHHmmss"), Path.GetExtension(objCompany.BBCI_Doc));
                string bbciFolder = CommonController.GetServerMapPath(bbciFileUploadPath);
                string sourcePath = CommonController.GetServerMapPath(bbciFileUploadPath + objCompany.BBCI_Doc);
                string targetPath = CommonController.GetServerMapPath(bbciFileUploadPath + newFileName);
                // The move happens only when both paths resolve inside the BBCI folder and the
                // source exists; BBCI_Doc receives the new name even when the move is skipped.
                if (IsInsideFolder(bbciFolder, sourcePath) && IsInsideFolder(bbciFolder, targetPath) && System.IO.File.Exists(sourcePath))
                {
                    System.IO.File.Move(sourcePath, targetPath);
                }
                objCompany.BBCI_Doc = newFileName;
            }
        }

        private void FillStatutoryAttachment(Company objCompany)
        {
            // The folder is created first, because Directory.GetFiles throws when the directory
            // does not exist.
            if (!Directory.Exists(CommonController.GetServerMapPath(statutoryUploadPath)))
            {
                Directory.CreateDirectory(CommonController.GetServerMapPath(statutoryUploadPath));
            }
            // Searches subfolders too for names starting with the code and an underscore. For each
            // suffix, the first path containing code plus suffix is taken; no match gives null,
            // and Path.GetFileName(null) returns null. For example, "C01_PAN.pdf" becomes
            // PAN_Attachment.
            string[] files = Directory.GetFiles(CommonController.GetServerMapPath(statutoryUploadPath), string.Format("{0}_*.*", objCompany.CompCode), SearchOption.AllDirectories);
            objCompany.PAN_Attachment = Path.GetFileName(files.Where(x => x.Contains(objCompany.CompCode + panSuffix)).FirstOrDefault());
            objCompany.TAN_Attachment = Path.GetFileName(files.Where(x => x.Contains(objCompany.CompCode + tanSuffix)).FirstOrDefault());
            objCompany.EHS_Attachment = Path.GetFileName(files.Where(x => x.Contains(objCompany.CompCode + ehsSuffix)).FirstOrDefault());
            objCompany.ESIC_Attachment = Path.GetFileName(files.Where(x => x.Contains(objCompany.CompCode + esicSuffix)).FirstOrDefault());
            objCompany.PF_Attachment = Path.GetFileName(files.Where(x => x.Contains(objCompany.CompCode + pfSuffix)).FirstOrDefault());
            objCompany.PTREG_Attachment = Path.GetFileName(files.Where(x => x.Contains(objCompany.CompCode + ptregSuffix)).FirstOrDefault());
            objCompany.GST_Attachment = Path.GetFileName(files.Where(x => x.Contains(objCompany.CompCode + gstSuffix)).FirstOrDefault());
            objCompany.MSME_Attachment = Path.GetFileName(files.Where(x => x.Contains(objCompany.CompCode + msmeSuffix)).FirstOrDefault());

            // Each widget shares the statutory folder and extensions and differs only by the
            // suffix used to name uploads.
            ViewBag.PAN_Attachment = setFileUpload(statutoryUploadPath, objCompany.PAN_Attachment, acceptExtension, panSuffix);
            ViewBag.TAN_Attachment = setFileUpload(statutoryUploadPath, objCompany.TAN_Attachment, acceptExtension, tanSuffix);
            ViewBag.EHS_Attachment = setFileUpload(statutoryUploadPath, objCompany.EHS_Attachment, acceptExtension, ehsSuffix);
            ViewBag.ESIC_Attachment = setFileUpload(statutoryUploadPath, objCompany.ESIC_Attachment, acceptExtension, esicSuffix);
            ViewBag.PF_Attachment = setFileUpload(statutoryUploadPath, objCompany.PF_Attachment, acceptExtension, pfSuffix);
            ViewBag.PTREG_Attachment = setFileUpload(statutoryUploadPath, objCompany.PTREG_Attachment, acceptExtension, ptregSuffix);
            ViewBag.GST_Attachment = setFileUpload(statutoryUploadPath, objCompany.GST_Attachment, acceptExtension, gstSuffix);
            ViewBag.MSME_Attachment = setFileUpload(statutoryUploadPath, objCompany.MSME_Attachment, acceptExtension, msmeSuffix);

        }
        private static bool IsInsideFolder(string folder, string path)
        {
            string basePath = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        private FileUploder setFileUpload(string uploadPath, string savefilename, string extension, string fileSuffix)
        {
            // The saved and displayed names are the same stored file name, and the widget's link
            // text is "Download".
            FileUploder objFile1 = new FileUploder();
            objFile1.uploadPath = uploadPath;
            objFile1.savedFileName = savefilename;
            objFile1.userFileName = savefilename;
            objFile1.AcceptedExtensions = extension;
            objFile1.fileNameSuffix = fileSuffix;
            objFile1.fileDispTxt = "Download";
            return objFile1;
        }
        private void DeleteStatutoryAttachment(string compCode)
        {
            try
            {
                // Only files directly in the folder that start with the code and an underscore are
                // deleted; any exception, such as a missing folder, ends deletion without
                // reporting it.
                string[] files = Directory.GetFiles(CommonController.GetServerMapPath(statutoryUploadPath), string.Format("{0}_*.*", compCode), SearchOption.TopDirectoryOnly);
                foreach (var item in files)
                {
                    if (System.IO.File.Exists(item))
                    {
                        System.IO.File.Delete(item);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion
    }
}
