/*
 * The constructor reads the signed-in identity from the session, and each manager made in this
 * file receives it; without that session entry they receive null. Reads go through GetDetails,
 * which loads the whole employee record on each call, and the section getters return one part of
 * that record, or null when no employee is found. Saves go through SaveEmployee for the whole
 * record or through SaveSection for one table. Both turn the manager's reply into a toast, and
 * empty text means success. The fill methods either put SelectLists on ViewBag or return them for
 * the form's drop-downs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Microsoft.VisualBasic;
using SylaTec;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DraroTro.BLL.EmployeeInfo;
using DraroTro.BLL.Recruitment;
using DraroTro.BO;
using DraroTro.BO.EmployeeInfo;
using DaldeNix.BLL;
using AlreRex.Areas.GeneralUtility.Controllers;
using AlreRex.Models;

namespace AlreRex.Areas.PayMaster.Controllers
{
    /// <summary>
    /// The declarations and private methods the actions of EmployeeMasterController use: the
    /// signed-in identity, the managers, the folders, reading and saving an employee and its
    /// sections, and the drop-down lists of the form.
    /// </summary>
    public partial class EmployeeMasterController : Controller
    {
        #region Declaration

        /// <summary>
        /// MVC makes a new controller for each request, so these fields start null on every
        /// request.
        /// </summary>
        Employee objEmployee = null;
        PersonalDetail objPersonal = null;
        EmployeeManager objEmployeeManager = null;
        PersonalDetailManager objPersonalDetailManager = null;
        SalaryColumnManager objSalaryColumnManager = null;
        SalaryMonthManager objSalaryMonthManager = null;
        LetterMailLogManager objLetterMailLogManager = null;
        CanEmpInfoManager objCandidateManager = null;
        SpineUserIdentity objSpineUserIdentity = null;

        List<PageField> lstPageField = null;
        List<Qualification> lstQualification = null;
        List<FamilyMembers> lstFamilyMembers = null;
        List<Policies> lstPolicies = null;
        List<VisaInfo> lstVisaInfo = null;
        List<LetterMailLog> lstLetterMailLog = null;
        /// <summary>
        /// This list is static, so unlike the fields above it is shared by every instance and every
        /// request.
        /// </summary>
        static List<ValidateFields> lstSessFields = null;

        string errMsg = string.Empty;
        string makerChecker = string.Empty;

        /// <summary>
        /// These upload folders sit below the same ~/Uploads/ root as CommonController.UploadPath.
        /// </summary>
        const string SalaryCardSettingPath = "~/Uploads/SalaryCard/";
        const string VisaDocPath = "~/Uploads/VisaDoc/";
        /// <summary>
        /// Unlike the folder constants above, this path has no trailing slash, and
        /// DuplicateLogfileName starts the log's file name.
        /// </summary>
        const string DuplicateLogGeneratePath = "~/Generated/ErrorLog/Duplicate";
        const string DuplicateLogfileName = "Duplicate_";
        /// <summary>
        /// These are comma-separated lists, compared with a lower-cased extension that keeps its
        /// dot; e.g. "Photo.JPG" gives ".jpg", which both lists accept.
        /// </summary>
        const string AllowedExtensionsForCerti = ".png,.jpg,.jpeg,.pdf";
        const string AllowedExtensionsForPhoto = ".png,.jpg,.jpeg";
        const string CovidCert1Suffix = "_Vac1";
        const string CovidCert2Suffix = "_Vac2";
        const string CovidCert3Suffix = "_Booster1";

        #endregion

        #region Constructor

        public EmployeeMasterController()
        {
            // The identity is read only when LoginController has stored it under the session-id
            // key. Otherwise the identity, the title and the candidate manager stay unset.
            if (System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)] != null)
            {
                objSpineUserIdentity = SylaTec.Validate.Decrypt_Deserialize_Object<SpineUserIdentity>(System.Web.HttpContext.Current.Session[string.Format("SpineUserIdentity{0}", System.Web.HttpContext.Current.Session.SessionID)]);
                // GetRequiredString throws when the route has no action value, so this constructor
                // needs requests that came through routing.
                ViewBag.Title = General.SetTitle(EmployeeManager.MODULENAME, System.Web.HttpContext.Current.Request.RequestContext.RouteData.GetRequiredString("action"));
                objCandidateManager = new CanEmpInfoManager(objSpineUserIdentity);
            }
        }

        #endregion

        #region Read and save

        private Employee GetDetails(int emp_code)
        {
            // A new manager is made on each call, and every getter below calls this method, so
            // reading two sections loads the record twice.
            objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
            return objEmployeeManager.GetEmpMasterItem(emp_code);
        }

        private PersonalDetail GetPersonalDetails(int emp_code)
        {
            // The null-conditional gives null for an unknown employee code instead of throwing.
            return GetDetails(emp_code)?.objPersonalDetails;
        }

        private List<Qualification> GetQualificationDetails(int emp_code)
        {
            return GetDetails(emp_code)?.lstQualification;
        }

        private List<FamilyMembers> GetFamilyMembersDetails(int emp_code)
        {
            return GetDetails(emp_code)?.lstFamily;
        }

        private List<Policies> GetPoliciesDetails(int emp_code)
        {
            return GetDetails(emp_code)?.lstPoliciesDetail;
        }

        private List<VisaInfo> GetVisaInfoDetails(int emp_code)
        {
            return GetDetails(emp_code)?.lstVisaInfo;
        }

        private List<MilestoneInfo> GetMileStoneList(int emp_code)
        {
            return GetDetails(emp_code)?.lstMilestoneInfo;
        }

        private List<GroupMultiMast> GetGroupMultiMastDetails(int emp_code)
        {
            // Codes of zero or less, e.g. 0, skip the read and give null.
            return emp_code > 0 ? GetDetails(emp_code)?.lstGroupMultiMast : null;
        }

        private List<PageField> GethdnCtrlsList(string module)
        {
            // A null or empty module falls back to "empinfo".
            return new PageFieldManager(objSpineUserIdentity).GetList(string.IsNullOrEmpty(module) ? "empinfo" : module, false, false);
        }

        /// <summary>
        /// The employee picked in the single-selection box is the one this record continues.
        /// </summary>
        private Employee PopulateSingleSelection(Employee obj, SingleSelection objSingleSelection)
        {
            // Only a non-empty picked ID changes the record. Conversion.Val reads the leading
            // digits, so "12AB" gives 12 and "AB" gives 0, and a value past the int range throws
            // OverflowException.
            if (objSingleSelection != null && !string.IsNullOrEmpty(objSingleSelection.Sngl_EmployeeID))
            {
                obj.OldEmployee.EmployeeID = Convert.ToInt32(Conversion.Val(objSingleSelection.Sngl_EmployeeID));
                obj.OldEmployee.EmployeeName = objSingleSelection.Sngl_EmployeeName;
            }
            return obj;
        }

        /// <summary>
        /// Saves the employee; the manager's message (empty when saved) is shown to the user.
        /// </summary>
        private bool SaveEmployee(Employee obj)
        {
            try
            {
                objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
                // A null reply counts as empty, which means success; any other text is the
                // manager's error message.
                string result = (objEmployeeManager.Save(obj) ?? "").Trim();
                if (result == string.Empty)
                {
                    this.AddToastMessage("Success", SylaTec.Properties.Resources.SaveSuccess, ToastType.Success);
                    return true;
                }
                this.AddToastMessage("Error", result, ToastType.Error);
                return false;
            }
            catch (Exception ex)
            {
                // An exception from Save becomes an error toast and false, so the caller sees the
                // same result as for a refused save.
                this.AddToastMessage("Error", ex.Message, ToastType.Error);
                return false;
            }
        }

        /// <summary>
        /// The photo chosen on the form is kept in Uploads/EmpPhotoes/, where the payslip's @@photo
        /// reads it, and its file name goes into the employee; another kind of file is refused.
        /// </summary>
        private void SavePhoto(Employee obj, HttpPostedFileBase BrowsePhoto)
        {
            // No file, or an empty one, leaves obj.photo as it was posted.
            if (BrowsePhoto == null || BrowsePhoto.ContentLength == 0)
            {
                return;
            }
            string extension = System.IO.Path.GetExtension(BrowsePhoto.FileName).ToLower();
            // A refused file type only adds a toast, and the callers still save the employee with
            // obj.photo unchanged.
            if (!AllowedExtensionsForPhoto.Split(',').Contains(extension))
            {
                this.AddToastMessage("Error", "Only " + AllowedExtensionsForPhoto + " files can be uploaded", ToastType.Error);
                return;
            }
            // The saved name is the current time as yyyyMMddHHmmssfff plus the extension, e.g. 17
            // digits then ".png". GetFinalPath makes Uploads/EmpPhotoes/ when it is missing.
            obj.photo = DateTime.Now.ToString("yyyyMMddHHmmssfff") + extension;
            BrowsePhoto.SaveAs(System.IO.Path.Combine(CommonController.GetServerMapPath(CommonController.GetFinalPath("EmpPhotoes/")), obj.photo));
        }

        private Employee SaveEmployeeDetails(Employee obj, SingleSelection objSingleSelection, HttpPostedFileBase BrowsePhoto, ref bool blnResult, List<HttpPostedFileBase> CustomFieldAttachement)
        {
            // The picked employee and the new photo name must be on obj before SaveEmployee writes
            // it.
            obj = PopulateSingleSelection(obj, objSingleSelection);
            SavePhoto(obj, BrowsePhoto);
            blnResult = SaveEmployee(obj);
            if (!blnResult)
            {
                // The lists are refilled from obj only when the save failed.
                FillDropDown_List(obj);
            }
            return obj;
        }

        private Employee EditEmployeeData(Employee obj, SingleSelection objSingleSelection, HttpPostedFileBase BrowsePhoto, List<HttpPostedFileBase> CustomFieldAttachement, ref bool IsDOJChange, ref bool IsGradeChange)
        {
            // The stored record is read before saving, so the flags compare the old and the posted
            // join date and grade; a missing record gives false for both.
            Employee objOld = GetDetails(obj.emp_code);
            IsDOJChange = objOld != null && objOld.do_join != obj.do_join;
            IsGradeChange = objOld != null && objOld.GradeId != obj.GradeId;
            obj = PopulateSingleSelection(obj, objSingleSelection);
            SavePhoto(obj, BrowsePhoto);
            // The outcome of the save reaches the user only through the toast that SaveEmployee
            // adds.
            SaveEmployee(obj);
            return obj;
        }

        /// <summary>
        /// A section form posts one part of the employee (the employee code and that section's
        /// rows), stored in the section's table; the manager's message is shown to the user.
        /// </summary>
        private bool SaveSection(Employee obj, string tabName)
        {
            objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
            // tabName picks the table, e.g. "FamilyMem" for the family rows. Unlike in
            // SaveEmployee, an exception here reaches the caller.
            string result = (objEmployeeManager.SaveDetails(obj, tabName) ?? "").Trim();
            if (result == string.Empty)
            {
                this.AddToastMessage("Success", SylaTec.Properties.Resources.SaveSuccess, ToastType.Success);
                return true;
            }
            this.AddToastMessage("Error", result, ToastType.Error);
            return false;
        }

        private bool SavePersonalDetails(Employee obj)
        {
            return SaveSection(obj, "PersonalDetail");
        }

        private bool SaveEmpInfo_IntDetails(Employee obj)
        {
            return SaveSection(obj, "EmpInfo_Int");
        }

        private bool SaveQualificationDetails(Employee obj)
        {
            return SaveSection(obj, "Qualification");
        }

        private bool SaveFamilyDetails(Employee obj)
        {
            return SaveSection(obj, "FamilyMem");
        }

        private bool SavePolicyDetails(Employee obj)
        {
            return SaveSection(obj, "Policies");
        }

        private bool SaveVisaDetails(Employee obj)
        {
            return SaveSection(obj, "VisaInfo");
        }

        /// <summary>
        /// The statutory section: PF, ESIC, labour welfare and PAN.
        /// </summary>
        private bool SaveSatutoryDetails(Employee obj)
        {
            // The method starts from the stored record and copies only the seven statutory fields
            // onto it, so the other fields of obj are ignored and the stored values stay.
            Employee objStored = GetDetails(obj.emp_code);
            if (objStored == null)
            {
                // An unknown employee code saves nothing.
                this.AddToastMessage("Error", SylaTec.Properties.Resources.SaveError, ToastType.Error);
                return false;
            }
            objStored.pf_flag = obj.pf_flag;
            objStored.pf_no = obj.pf_no;
            objStored.pf_noncont = obj.pf_noncont;
            objStored.esic_flag = obj.esic_flag;
            objStored.EsicRemarks = obj.EsicRemarks;
            objStored.lab_flag = obj.lab_flag;
            objStored.pan_no = obj.pan_no;
            return SaveEmployee(objStored);
        }

        /// <summary>
        /// The rows of the employee grid (column name -> value) as a table.
        /// </summary>
        private DataTable EmployeeData(List<object> lstEmployee)
        {
            // Null gives null, and an empty list gives a table with no columns and no rows.
            if (lstEmployee == null)
                return null;
            DataTable dt = new DataTable();
            // Items that are not string-keyed dictionaries are skipped.
            foreach (IDictionary<string, object> row in lstEmployee.OfType<IDictionary<string, object>>())
            {
                foreach (string col in row.Keys)
                {
                    // Columns are added as new keys appear, and rows added earlier hold DBNull in
                    // a later column; e.g. rows {A} then {A, B} leave B as DBNull in the first
                    // row.
                    if (!dt.Columns.Contains(col))
                        dt.Columns.Add(col, typeof(object));
                }
                DataRow dr = dt.NewRow();
                foreach (var item in row)
                {
                    // Null values are stored as DBNull.Value, the value DataTable uses for a
                    // missing field.
                    dr[item.Key] = item.Value ?? DBNull.Value;
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        private string GetResStrValue(string key)
        {
            // Gives null when the resources have no such key.
            return SylaTec.Properties.Resources.ResourceManager.GetString(key);
        }

        #endregion

        #region Drop-down lists

        private SelectList FillBankDropDown(int bankId)
        {
            // Each option's value is Bankid and its text is BankName, with bankId preselected.
            return new SelectList(new BankManager(objSpineUserIdentity).GetList(), "Bankid", "BankName", bankId);
        }

        /// <summary>
        /// The companies; eCode gets the code of the employee's company.
        /// </summary>
        private SelectList FillUserInfo(int? compId, ref string eCode)
        {
            List<Company> lstCompany = new CompanyManager(objSpineUserIdentity).GetList();
            // A null company list, a null compId, or a compId with no match all give an empty
            // eCode.
            eCode = lstCompany?.FirstOrDefault(x => x.CompId == compId)?.CompCode ?? "";
            // A null list becomes an empty drop-down rather than an error.
            return new SelectList(lstCompany ?? new List<Company>(), "CompId", "com_name", compId);
        }

        private void GetDropDownOfPersonalDetails(Employee objemployee)
        {
            // The three lists come from the PersonalDetail rows of the constant master, with none
            // preselected.
            ViewBag.BloodGroup = CommonController.FillConstMasterDropDown("PersonalDetail", "BloodGroup", null);
            ViewBag.DisabilityType = CommonController.FillConstMasterDropDown("PersonalDetail", "DisabilityType", null);
            ViewBag.IsInternational = CommonController.FillConstMasterDropDown("PersonalDetail", "IsInternational", null);
        }

        // The sections below have no constant-valued fields in their objects: no list to fill.
        private void GetDropDownQualification(Employee objemployee)
        {
        }

        private void GetFamilyDropDown(Employee objemployee)
        {
        }

        private void GetVisaInfoDropDown(Employee objemployee)
        {
        }

        private void GetBankDropDown(Employee objemployee)
        {
        }

        private void GetPolicyDetailDropDown(Employee objemployee)
        {
        }

        private void GetLanguageDropDown()
        {
        }

        private void GetSkillDropDown(Employee objemployee)
        {
        }

        private void GetNomineeDropDown()
        {
        }

        #endregion
    }
}
