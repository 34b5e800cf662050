/*
 * Handles the maker and checker edit cycle for employee records. It also serves dashboard
 * salary-card data, budget checks, the employee name-format update, the details view, bulk delete
 * and the list page. Each edit POST saves through EditEmployeeData, puts the employee in TempData
 * and redirects to a GET action with the encrypted employee code. CheckerEdit GET reads the
 * "IsEditedChecker" flag left by the checker POST to choose between showing the Add view and going
 * to CheckerList. Controller fields such as objEmployee, objEmployeeManager, errMsg and
 * makerChecker are set inside each action before use. Salary-card graph settings live in
 * SalaryCard.json under SalaryCardSettingPath: Save writes that file, and Read creates it with
 * defaults when it is missing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using DraroTro.BO.EmployeeInfo;
using SylaTec;

namespace AlreRex.Areas.PayMaster.Controllers
{
    using BO = DraroTro.BO;
    using BLL = DraroTro.BLL;
    using PayMasterBO = DraroTro.BO;
    using PayMasterBLL = DraroTro.BLL;
    using DaldeNix.BLL;
    using AlreRex.Models;
    using SpinePayCommon.BO;
    using Microsoft.VisualBasic;
    using SpinePayCommon.BLL;
    using System.Configuration;
    using AlreRex.Areas.GeneralUtility.Controllers;
    using System.IO;
    using System.Xml.Linq;
    using SylaTec.Properties;
    using Newtonsoft.Json;

    public partial class EmployeeMasterController : Controller
    {
        #region "Checker"
        /// <summary>
        /// GET side of the checker edit. It reloads the employee, applies display defaults and file
        /// checks, then renders the Add view. Right after a checker post that set IsEditedChecker,
        /// it redirects to CheckerList instead.
        /// </summary>
        [MenuAccessFilter(UserAction.Edit, 148)]
        public ActionResult CheckerEdit(int Emp_code)
        {
            bool isChecker = false;
            if (TempData["EmployeeData"] != null)
            {
                objEmployee = TempData["EmployeeData"] as PayMasterBO.Employee;
            }
            if (TempData["IsEditedChecker"] != null)
            {
                // The key is removed once read, so the redirect to CheckerList happens once per
                // checker post and a later load of the page shows the edit view.
                isChecker = Convert.ToBoolean(Conversion.Val(TempData["IsEditedChecker"]));
                TempData.Remove("IsEditedChecker");
            }
            List<SelectListItem> lstDynCol = new List<SelectListItem>();
            objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
            // GetDetails fetches the employee by code from storage and replaces whatever
            // objEmployee held at this point.
            objEmployee = GetDetails(Emp_code);
            errMsg = string.Empty;
            AppSetUpManager appStep = new AppSetUpManager(objSpineUserIdentity);
            // A missing setup row or empty value becomes "", which Conversion.Val turns into 0 and
            // Convert.ToBoolean turns into false. A stored "1" yields true.
            ViewBag.ReviewerReq = Convert.ToBoolean(Conversion.Val(appStep.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
            // Access gate. If the user may not work on this employee, errMsg is filled through ref
            // and the user is sent back to List with an error toast.
            if (GroupEntityDataFilterManager.ValidateGRBR_All(objSpineUserIdentity, objEmployee, ref errMsg))
            {
                // Keeps the loaded employee in TempData for the following request.
                TempData["Employee"] = objEmployee;
                FillDropDown_List(objEmployee);
                objEmployeeManager = new PayMasterBLL.EmployeeManager(objSpineUserIdentity);

                // Example: with a do_left of 15 March of last year, ViewBag.Disable is set on any
                // day of this year. A do_left from earlier this year leaves editing enabled.
                System.DateTime LeftDate = Convert.ToDateTime(objEmployee.do_left);
                // Only the year of do_left is compared with the current year. Any leaving date in
                // an earlier calendar year disables editing, whatever the month; none (MinValue) never does.
                if (LeftDate != DateTime.MinValue && DateTime.Now.Year > LeftDate.Year)
                {
                    // When year changes, it effects Earning and Deduction column on new financial year. To handle this, need to disable edit.
                    ViewBag.Disable = true;
                }
                #region "Gender Nationality and Country of origin Default value"
                // Only an exact empty string is replaced. A null nationality or origin country
                // stays as it is.
                if (objEmployee.objPersonalDetails.PF_Nationality == "")
                {
                    objEmployee.objPersonalDetails.PF_Nationality = "Indian";
                }
                if (objEmployee.objPersonalDetails.PF_OriginCountry == "")
                {
                    objEmployee.objPersonalDetails.PF_OriginCountry = "INDIA";
                }
                #endregion


                #region
                // set Covid Certificate properties
                objEmployee.CovidCertificate1.uploadPath = CommonController.EmployeeCovidCertiPath;
                // All three certificate uploaders point at the shared Covid certificate folder and
                // use the stored file name as both the saved name and the shown name. The third
                // one takes the booster certificate.
                objEmployee.CovidCertificate1.savedFileName = objEmployee.Vac1Certi;
                objEmployee.CovidCertificate1.userFileName = objEmployee.Vac1Certi;

                objEmployee.CovidCertificate2.uploadPath = CommonController.EmployeeCovidCertiPath;
                objEmployee.CovidCertificate2.savedFileName = objEmployee.Vac2Certi;
                objEmployee.CovidCertificate2.userFileName = objEmployee.Vac2Certi;

                objEmployee.CovidCertificate3.uploadPath = CommonController.EmployeeCovidCertiPath;
                objEmployee.CovidCertificate3.savedFileName = objEmployee.BoosterVac1Certi;
                objEmployee.CovidCertificate3.userFileName = objEmployee.BoosterVac1Certi;

                #endregion
                // Milestone attachments are checked against the disk, so the view never gets a
                // saved name for a file that does not exist.
                objEmployee.lstMilestoneInfo = GetMileStoneList(Emp_code);
                if (objEmployee.lstMilestoneInfo != null && objEmployee.lstMilestoneInfo.Count > 0)
                {
                    // Check from  physical path whethe file is exist or not. If not than blank savedFile name.
                    foreach (var objTemp in objEmployee.lstMilestoneInfo)
                    {
                        // Evaluate Milestone Name, And Path(uploadPath)
                        string phyPath = System.IO.Path.Combine(objTemp.objFileUploader.uploadPath, objTemp.objFileUploader.savedFileName);
                        // Check File Existence
                        bool checkExist = System.IO.File.Exists(CommonController.GetServerMapPath(phyPath));
                        // If not exist, assign blank.
                        if (!checkExist)
                        {
                            objTemp.objFileUploader.savedFileName = string.Empty;
                        }
                    }



                }
                // isChecker is true only right after a checker POST whose Checker value was "Y".
                if (!isChecker)
                {
                    return View("Add", objEmployee);
                }
                else
                {
                    return RedirectToAction("CheckerList", new { type = "C" });
                }
            }
            else
            {
                // errMsg here is the text ValidateGRBR_All produced when it refused access.
                this.AddToastMessage("Error", errMsg, ToastType.Error);
                return RedirectToAction("List", new { type = "C" });
            }
        }


        /// <summary>
        /// Edit the specified object.
        /// </summary>
        /// <returns>The edit.</returns>
        /// <param name="obj">Object.</param>
        [ValidateFieldsSessAttribute("List", "", "")]
        [MenuAccessFilter(UserAction.Edit, 41)]
        [HttpPost]
        public ActionResult Edit(PayMasterBO.Employee obj, PayMasterBO.SingleSelection objSingleSelection, HttpPostedFileBase BrowsePhoto, List<HttpPostedFileBase> CustomFieldAttachement)
        {
            // EditEmployeeData saves the posted data, including the photo and custom-field
            // attachments, and returns the employee. The result goes into TempData["Employee"] and
            // the browser is redirected to the Edit GET (post-redirect-get), so a refresh does not
            // post again.
            bool IsDOJChange = false;
            bool IsGradeChange = false;
            obj = EditEmployeeData(obj, objSingleSelection, BrowsePhoto, CustomFieldAttachement, ref IsDOJChange, ref IsGradeChange);
            FillDropDown_List(obj);
            TempData["Employee"] = obj;
            // Send parameter as Encryped value because Decryption done on BaseController 'OnActionExecuting'
            return RedirectToAction("Edit", new { Emp_code = SylaTec.GlobalFunctions.SpineEncryptURL(obj.emp_code.ToString()) });
        }


        /// <summary>
        /// Makers the edit.
        /// </summary>
        /// <returns>The edit.</returns>
        /// <param name="obj">Object.</param>
        [MenuAccessFilter(UserAction.Edit, 147)]
        [HttpPost]
        public ActionResult MakerEdit(PayMasterBO.Employee obj, PayMasterBO.SingleSelection objSingleSelection, HttpPostedFileBase BrowsePhoto, List<HttpPostedFileBase> CustomFieldAttachement)
        {
            // "M" is set before FillDropDown_List and EditEmployeeData run, so both work in the
            // maker context.
            obj.MakerCheckerType = "M";
            FillDropDown_List(obj);
            bool IsDOJChange = false;
            bool IsGradeChange = false;
            obj = EditEmployeeData(obj, objSingleSelection, BrowsePhoto, CustomFieldAttachement, ref IsDOJChange, ref IsGradeChange);
            TempData["EmployeeData"] = obj;
            // Any non-blank Checker value sets IsEditedMaker. The checker post below requires
            // exactly "Y".
            if (!string.IsNullOrWhiteSpace(obj.Checker))
            {
                TempData["IsEditedMaker"] = true;
            }
            // Send parameter as Encryped value because Decryption done on BaseController 'OnActionExecuting'
            return RedirectToAction("MakerEdit", new { Emp_code = SylaTec.GlobalFunctions.SpineEncryptURL(obj.emp_code.ToString()) });
        }




        /// <summary>
        /// Checkers the edit.
        /// </summary>
        /// <returns>The edit.</returns>
        /// <param name="obj">Object.</param>
        [MenuAccessFilter(UserAction.Edit, 148)]
        [HttpPost]
        public ActionResult CheckerEdit(PayMasterBO.Employee obj, PayMasterBO.SingleSelection objSingleSelection, HttpPostedFileBase BrowsePhoto, List<HttpPostedFileBase> CustomFieldAttachement)
        {
            // "C" marks the save as a checker edit before the drop-downs are filled and the data
            // is saved.
            obj.MakerCheckerType = "C";
            FillDropDown_List(obj);
            bool IsDOJChange = false;
            bool IsGradeChange = false;
            obj = EditEmployeeData(obj, objSingleSelection, BrowsePhoto, CustomFieldAttachement, ref IsDOJChange, ref IsGradeChange);
            TempData["EmployeeData"] = obj;
            // Only "Y" raises the flag. With "N" or a blank value, the CheckerEdit GET shows the
            // Add view again instead of going to CheckerList.
            if (!string.IsNullOrWhiteSpace(obj.Checker) && obj.Checker == "Y")
            {
                TempData["IsEditedChecker"] = true;
            }
            // Send parameter as Encryped value because Decryption done on BaseController 'OnActionExecuting'
            return RedirectToAction("CheckerEdit", new { Emp_code = SylaTec.GlobalFunctions.SpineEncryptURL(obj.emp_code.ToString()) });
        }
        #endregion

        #region "EmployeeDashboard"

        /// <summary>
        /// Gets the salary card.
        /// </summary>
        /// <param name="empcode">Empcode.</param>
        /// <param name="compid">Comp identifier.</param>
        /// <param name="deptid">Dept identifier.</param>
        /// <param name="branchid">Branch identifier.</param>
        /// <param name="desigid">Desig identifier.</param>
        [MenuAccessFilter(new UserAction[] { UserAction.View }, new int[] { 41, 147, 148 })]
        [HttpPost]
        public JsonResult GetSalaryCard(int empcode, int compid, int deptid, int branchid, int desigid, string col_code, int month)
        {
            // Returns the salary-card rows, the same rows sorted by mnth_year, an average yearly
            // growth percentage and the employee's rank. Each request gets a JSON body with a
            // Success flag rather than an HTTP error.
            double yearly_ctc = 0.0;
            double min_yearly_ctc = 0.0;
            double increment = 0.0;
            double cnt = 0.0;
            try
            {

                objEmployeeManager = new PayMasterBLL.EmployeeManager(objSpineUserIdentity);
                List<BO.Salary.SalaryCard> lstRank = new List<BO.Salary.SalaryCard>();
                var lstSalaryCard = objEmployeeManager.GetSalaryCard(empcode, col_code, month);
                if (lstSalaryCard != null && lstSalaryCard.Count > 0)
                {
                    // yearly_ctc comes from the first row and min_yearly_ctc from the last row, in
                    // the order GetSalaryCard returns them. Growth is computed only when the first
                    // row has a positive CTC.
                    if (lstSalaryCard.First().yearly_ctc > 0)
                    {
                        yearly_ctc = lstSalaryCard.First().yearly_ctc;
                        min_yearly_ctc = lstSalaryCard.Last().yearly_ctc;
                        cnt = lstSalaryCard.Count;
                        if (yearly_ctc > 0 && min_yearly_ctc > 0)
                        {
                            // Compound growth rate is (first / last)^(1 / (rows - 1)) - 1, shown
                            // as a percentage rounded to two places. Example: first 121000, last
                            // 100000, 3 rows gives a ratio of 1.21, whose square root is 1.1, so
                            // the increment is 10.00. Requiring both CTC values to be positive
                            // keeps the ratio finite and above zero.
                            increment = CommonFunctions.RoundOff(Convert.ToDouble((Math.Pow(yearly_ctc / min_yearly_ctc, 1d / (cnt - 1d)) - 1d) * 100), 2);
                        }
                        // Rank is requested for the month-year of the first salary-card row. When
                        // there is no CTC or no row at all, 0 is passed as the month-year instead.
                        lstRank = objEmployeeManager.GetEmployeeRank(empcode, lstSalaryCard.First().mnth_year, compid, deptid, branchid, desigid, col_code);
                    }
                    else
                    {
                        lstRank = objEmployeeManager.GetEmployeeRank(empcode, 0, compid, deptid, branchid, desigid, col_code);
                    }
                }
                else
                {
                    // An empty list instead of null makes the JSON carry [] for both lists.
                    lstSalaryCard = new List<BO.Salary.SalaryCard>();
                    lstRank = objEmployeeManager.GetEmployeeRank(empcode, 0, compid, deptid, branchid, desigid, col_code);
                }

                // lstData is sorted ascending by mnth_year, while lstSalaryCard keeps the order it
                // was retrieved in.
                var lstData = (from x in lstSalaryCard orderby x.mnth_year select x).ToList();
                var lstSalaryCardData = lstSalaryCard;
                return Json(new { Success = true, lstSalaryCard = lstSalaryCardData, lstData = lstData, increment = increment, lstRank = lstRank });
            }
            catch (Exception ex)
            {
                // On any exception the client receives Success = false and the exception message.
                return Json(new { Success = false, msg = string.Empty, Error = ex.Message });
            }
        }

        [MenuAccessFilter(new UserAction[] { UserAction.View }, new int[] { 41, 147, 148 })]
        [HttpPost]
        public ActionResult SaveSalaryCardGraphSetting(string col_code, string month)
        {
            // Creates the settings folder if needed, overwrites SalaryCard.json with the chosen
            // column code and month, and returns both values. The file name is appended to the
            // mapped folder by plain concatenation, so that mapped path must end with a separator
            // for the file to land inside the folder.
            try
            {
                bool blnDirExists = System.IO.Directory.Exists(CommonController.GetServerMapPath(SalaryCardSettingPath));
                if (!blnDirExists)
                {
                    System.IO.Directory.CreateDirectory(CommonController.GetServerMapPath(SalaryCardSettingPath));
                }
                // The text uses single-quoted JSON. Json.NET accepts single quotes when reading,
                // which ReadSalaryCardGraphSetting depends on.
                string json = "{'ColCode':'" + col_code + "','Month':'" + month + "'}";
                string path = CommonController.GetServerMapPath(SalaryCardSettingPath);
                System.IO.File.WriteAllText(path + "SalaryCard.json", json);
                string jsonData = System.IO.File.ReadAllText(path + "SalaryCard.json");
                return Json(new { col_code = col_code, month = month });
            }
            catch (Exception ex)
            {
                // On failure the response holds only an empty Data field, with no col_code or
                // month.
                return Json(new { Data = string.Empty });
            }
        }

        [MenuAccessFilter(new UserAction[] { UserAction.View }, new int[] { 41, 147, 148 })]
        [HttpPost]
        public ActionResult ReadSalaryCardGraphSetting()
        {
            try
            {
                // Both values stay "" unless the file supplies them.
                string Col_Code = "";
                string month = "";
                bool blnDirExists = System.IO.Directory.Exists(CommonController.GetServerMapPath(SalaryCardSettingPath));
                if (!blnDirExists)
                {
                    System.IO.Directory.CreateDirectory(CommonController.GetServerMapPath(SalaryCardSettingPath));
                }
                if (!System.IO.File.Exists(CommonController.GetServerMapPath(SalaryCardSettingPath) + "SalaryCard.json"))
                {
                    // On first read, a default setting with column code "v1" and month "1" is
                    // written. A later SaveSalaryCardGraphSetting overwrites it.
                    string json = "{'ColCode':'v1','Month':'1'}";
                    string path = CommonController.GetServerMapPath(SalaryCardSettingPath);
                    System.IO.File.WriteAllText(path + "SalaryCard.json", json);
                }
                string strPath = CommonController.GetServerMapPath(SalaryCardSettingPath);
                string jsonData = System.IO.File.ReadAllText(strPath + "SalaryCard.json");
                var data = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonData);
                // Every key other than "ColCode" is treated as the month. For example,
                // {'ColCode':'v1','Month':'1'} gives Col_Code "v1" and month "1". If the file held
                // extra keys, the last non-ColCode key would win.
                foreach (KeyValuePair<string, string> item in data)
                {
                    if (item.Key == "ColCode")
                    {
                        Col_Code = item.Value;
                    }
                    else
                    {
                        month = item.Value;
                    }
                }
                // Success is true whenever the file could be read and parsed, even if a key was
                // absent.
                return Json(new { Success = true, Col_Code = Col_Code, month = month });
            }
            catch (Exception ex)
            {
                return Json(new { Success = false, Data = string.Empty });
            }
        }

        #endregion

        #region "Budget Check"
        /// <summary>
        /// Validates the employee against the budget limit.
        /// </summary>
        [HttpPost]
        public ActionResult ValidateBudgetLimit(PayMasterBO.Employee obj)
        {
            try
            {
                // The manager's fromAddress is taken from the "FromAddress" app setting before
                // ValidateBudget runs. ValidateBudget returns whether editing may go on and fills
                // strMessage through ref. Both are returned with Success = true, and Success is
                // false only when an exception is thrown.
                string strMessage = string.Empty;
                objEmployeeManager = new PayMasterBLL.EmployeeManager(objSpineUserIdentity);
                objEmployeeManager.fromAddress = System.Configuration.ConfigurationManager.AppSettings["FromAddress"];
                bool isEnableEdit = objEmployeeManager.ValidateBudget(obj, ref strMessage);
                return Json(new { Success = true, isEnableEdit = isEnableEdit, strMessage = strMessage });
            }
            catch (Exception ex)
            {
                return Json(new { Success = false, strError = ex.Message });
            }
        }


        #endregion


        #region "Update Employee Name As Per Format"
        /// <summary>
        /// Updates existing employee names as per the configured format.
        /// </summary>
        [HttpPost]
        public ActionResult UpdateEmpNameAsFormat()
        {
            try
            {
                // The update runs only when the ModifyExistingEmpNameFormat setup value is exactly
                // "1". A missing row makes activeStep null, the ?. comparison false, and the user
                // is told to opt in.
                bool Success = false;
                AppSetUpManager appStep = new AppSetUpManager(objSpineUserIdentity);
                AppSetUp activeStep = appStep.GetItem("Masters", "ModifyExistingEmpNameFormat");
                if (activeStep?.SetupValue == "1")
                {
                    objEmployeeManager = new PayMasterBLL.EmployeeManager(objSpineUserIdentity);
                    Success = objEmployeeManager.UpdateEmpNameAsFormat();
                    if (Success)
                    {
                        return Json(new { Success = true, msg = "Update employee name as format successfully." });
                    }
                    else
                    {
                        // When UpdateEmpNameAsFormat reports failure, the shared SaveError
                        // resource text is returned.
                        return Json(new { Success = false, msg = string.Format("{0}", Resources.SaveError) });
                    }
                    
                } 
                else
                {
                    return Json(new { Success = false, msg = "\"Modify Existing Employee Name as per format, While Add/Edit Employee Details\" not opted, go to Configuration > Masters and opt for this." });
                }
             



            }
            catch (Exception ex)
            {
                return Json(new { Success = false, msg = ex.Message });
            }
        }

        /// <summary>
        /// Checks whether modifying existing employee names as per format is opted.
        /// </summary>
        public ActionResult IsModifyExistingEmpNameFormat()
        {
            try
            {
                // The inverse of the check above. Success is true only when the option is not
                // opted. When it is opted, the response is Success = false with a message asking
                // the user to uncheck it.
                AppSetUpManager appStep = new AppSetUpManager(objSpineUserIdentity);
                AppSetUp activeStep = appStep.GetItem("Masters", "ModifyExistingEmpNameFormat");
                if (activeStep?.SetupValue == "1")
                {
                    return Json(new { Success = false, msg = "\"Modify Existing Employee Name as per format, While Add/Edit Employee Details\" opted, go to Configuration > Masters and unchecked for this." });
                }
                else{
                    return Json(new {Success = true});
                }



            }
            catch (Exception ex)
            {
                return Json(new { Success = false, msg = ex.Message });
            }
        }
        #endregion


        #region "Details"

        /// <summary>
        /// Shows the details of the selected record.
        /// </summary>
        /// <returns>The details.</returns>
        /// <param name="Emp_code">Employee Code.</param>
        [MenuAccessFilter(new UserAction[] { UserAction.View }, new int[] { 41, 147, 148, 195 })]
        public ActionResult Details(int Emp_code, string type)
        {
            // Read-only view of one employee, checked by the same ValidateGRBR_All gate as the
            // edit pages and rendered with the shared Add view.
            objEmployee = GetDetails(Emp_code);
            errMsg = string.Empty;

            if (GroupEntityDataFilterManager.ValidateGRBR_All(objSpineUserIdentity, objEmployee, ref errMsg))
            {
                // Personal details are loaded separately. They replace the ones from GetDetails
                // only when something was found.
                objPersonal = GetPersonalDetails(Emp_code);
                if (objPersonal != null)
                {
                    objEmployee.objPersonalDetails = objPersonal;
                }
                FillDropDown_List(objEmployee);

                objEmployee.lstMilestoneInfo = GetMileStoneList(Emp_code);
                if (objEmployee.lstMilestoneInfo != null && objEmployee.lstMilestoneInfo.Count > 0)
                {
                    // Check from  physical path whethe file is exist or not. If not than blank savedFile name.
                    foreach (var objTemp in objEmployee.lstMilestoneInfo)
                    {
                        // Evaluate Milestone Name, And Path(uploadPath)
                        string phyPath = System.IO.Path.Combine(objTemp.objFileUploader.uploadPath, objTemp.objFileUploader.savedFileName);
                        // Check File Existence
                        bool checkExist = System.IO.File.Exists(CommonController.GetServerMapPath(phyPath));
                        // If not exist, assign blank.
                        if(!checkExist)
                        {
                            objTemp.objFileUploader.savedFileName = string.Empty;
                        }
                    }



                }
                return View("Add", objEmployee);

               
               

            }
            else
            {
                this.AddToastMessage("Error", errMsg, ToastType.Error);
                // On refused access this returns to List without a type value, unlike the checker
                // page, which passes type "C".
                return RedirectToAction("List");
            }
        }
        #endregion
        #region "Delete"
        /// <summary>
        /// Deletes the emp.
        /// </summary>
        /// <returns>The emp.</returns>
        /// <param name="lstEmp">Lst emp.</param>
        [ValidateDeleteSess("lstEmp", "emp_code", ValidateDeleteSess.ListBoType._Int, ValidateDeleteSess.ListBoType._HashTable)]
        [HttpPost]
        [MenuAccessFilter(new UserAction[] { UserAction.Delete }, new int[] { 41, 147, 148, 195 })]
        public JsonResult DeleteEmp(List<int> lstEmp,string tabName)
        {
            // Deletes each requested employee and collects the distinct messages. Success is true
            // only when no message was produced.
            string result = string.Empty;
            List<string> lstResult = new List<string>();
            // Each tab name maps to a one-letter stage code. For any other tab name, makerChecker
            // keeps whatever value the field already holds.
            if (tabName == "emp_maker")
            {
                makerChecker = "M";
            }else if (tabName == "emp_checker") {
                makerChecker = "C";
            }else  if (tabName == "emp_reviewer") {
                makerChecker = "R";
            }
            DataTable dt = null; DataTable dataTable = null;
            BO.StandardFilters objStandardFilters = null; Dictionary<string, string> columnList; errMsg = string.Empty;

            objEmployeeManager = new BLL.EmployeeManager(objSpineUserIdentity);
            int totalRows = 0;
            var lstEmployeeMaster = new List<object>();
            // For a maker, checker or reviewer tab, the whole grid for that stage is loaded once
            // and turned into a DataTable by EmployeeData. Each requested code is then looked up
            // in that table. Otherwise GetList is called once per employee with the five listed
            // columns.
            if (!string.IsNullOrEmpty(makerChecker))
            {
                objStandardFilters = new BO.StandardFilters();
                objStandardFilters.ExtraFilterCond = "" + makerChecker + "";
                lstEmployeeMaster = objEmployeeManager.GetEmployeeGridList(objStandardFilters, ref totalRows, false, "", false);
                dataTable = EmployeeData(lstEmployeeMaster);
            }


            foreach (int emp_code in lstEmp)
            {
                objStandardFilters = new BO.StandardFilters();
                objStandardFilters.EmployeeID = Convert.ToString(emp_code);
                dt = null;
                if (!string.IsNullOrEmpty(makerChecker) )
                {
                    if(dataTable != null)
                    {
                        var matchedRows = dataTable.Rows.Cast<DataRow>().Where(x => Convert.ToInt32(x["emp_code"]) == emp_code).ToList();
                        // Matching rows are copied out. No match gives an empty clone with the
                        // same columns, which leads to "Unauthorized access". If dataTable is
                        // null, dt stays null and the DeleteError message is used.
                        dt = matchedRows.Count > 0 ? matchedRows.CopyToDataTable() : dataTable.Clone();
                    }
                  
                } else
                {
                    dt = objEmployeeManager.GetList(objStandardFilters, columnList = new Dictionary<string, string> {
                { "emp_code" , "empinfo"},
                { "emp_t_code" , "empinfo"},
                { "emp_name" , "empinfo"} ,
                { "gradeid" , "empinfo"},
                { "branchid" , "empinfo"}
                }, 0);
                }
                if (dt != null)
                {
                    if (dt.Rows.Count == 0)
                    {
                        result = "Unauthorized access";
                    }
                    else
                    {
                        // A minimal employee is built from the first row. Conversion.Val turns a
                        // non-numeric GradeId or BranchId into 0 before the access check.
                        this.objEmployee = new PayMasterBO.Employee() { emp_code= emp_code,emp_name=Convert.ToString(dt.Rows[0]["emp_name"]), emp_t_code= Convert.ToString(dt.Rows[0]["emp_t_code"]), GradeId = Convert.ToInt32(Conversion.Val(dt.Rows[0]["GradeId"])), BranchId = Convert.ToInt32(Conversion.Val(dt.Rows[0]["BranchId"]))};
                        if (GroupEntityDataFilterManager.ValidateGRBR_All(objSpineUserIdentity, objEmployee, ref errMsg))
                        {
                            // MakerCheckerType gets the full tab name here, not the one-letter
                            // code stored in makerChecker.
                            objEmployee.MakerCheckerType = tabName;
                            result = objEmployeeManager.Delete(objEmployee);
                        }
                        else
                        {
                            result = errMsg;
                        }
                    }
                }
                else
                {
                    result = Resources.DeleteError;
                }

                // Empty results are skipped and repeated messages are stored once. Example: three
                // codes where two fail with the same text give one entry, and Success is false.
                if (result != string.Empty && lstResult.Exists(x => x == result) == false)
                {
                    lstResult.Add(result);
                }
            }
            // The collected messages are passed on to build the delete toast for this controller.
            CommonController.ToastDeleteMsg(lstResult, this);


            return Json(new { Success = lstResult.Count == 0 ? true : false, lstResult = lstResult });
        }
        #endregion
        #region "List"
        [MenuAccessFilter(UserAction.View, 41)]
        [SkipDecryptActionParam]
        public ActionResult List(string type)
        {
            // Sets the module key and the ReviewerReq flag, read the same way as in CheckerEdit,
            // then renders the List view with no model.
            ViewBag.Module = "empinfo";
            AppSetUpManager appStep = new AppSetUpManager(objSpineUserIdentity);
            ViewBag.ReviewerReq = Convert.ToBoolean(Conversion.Val(appStep.GetItem("Masters", "ReviewerReq")?.SetupValue ?? ""));
            return View("List", null);
        }
        #endregion
    }
}
