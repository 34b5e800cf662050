/*
 * Builds the ViewBag data for the employee master form from one employee record: constant-master
 * option lists with that employee's values preselected, three certificate upload descriptors,
 * setup-driven settings, and option lists for sponsors, countries, HRMS roles and salary column
 * codes. Settings come from the "Masters" setup group, which is read once into a list and then
 * queried by key. For an employee with a positive code it also checks salary processing and, when
 * a setup switch is on, builds a letter checklist from template files whose names start with the
 * code that FillUserInfo returns earlier through a ref argument. It also writes back onto the
 * employee and assigns several manager and list members of the controller.
 */
using Microsoft.VisualBasic;
using SylaTec;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DraroTro.BO;
using DaldeNix.BLL;
using AlreRex.Areas.GeneralUtility.Controllers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Mvc;


namespace AlreRex.Areas.PayMaster.Controllers
{
    public partial class EmployeeMasterController : Controller
    {
        private void FillDropDown_List(Employee objemployee)
        {
            // Filled by FillUserInfo through its ref argument, then used as the prefix for
            // template file names, so FillUserInfo must run before the letter checklist is built.
            string eCode = "";
            // Despite its name, this list receives salary column codes further down and is exposed
            // as ColumnSetup.
            List<SelectListItem> months = new List<SelectListItem>();

            ViewBag.BankId = FillBankDropDown(objemployee.BankId);
            // Titles are ordered by display text in descending order, not in the order the
            // constant master returns them.
            ViewBag.NameTitle = CommonController.FillConstMasterDropDown("EMPINFO", "NAMETITLE", objemployee.NameTitle).OrderByDescending(item => item.Text).ToList();
            ViewBag.sex = CommonController.FillConstMasterDropDown("EMPINFO", "SEX", objemployee.sex);
            ViewBag.mode = CommonController.FillConstMasterDropDown("EMPINFO", "MODE", objemployee.mode);
            ViewBag.marital_status = CommonController.FillConstMasterDropDown("EMPINFO", "MARITAL_STATUS", objemployee.marital_status);
            ViewBag.Emp_Type = CommonController.FillConstMasterDropDown("EMPINFO", "EMP_TYPE", objemployee.Emp_Type);
            ViewBag.SurchargeApp = CommonController.FillConstMasterDropDown("EMPINFO", "SURCHARGEAPP", objemployee.SurchargeApp);
            ViewBag.lab_flag = CommonController.FillConstMasterDropDown("EMPINFO", "LAB_FLAG", objemployee.lab_flag);
            ViewBag.pf_flag = CommonController.FillConstMasterDropDown("EMPINFO", "PF_FLAG", objemployee.pf_flag);
            ViewBag.esic_flag = CommonController.FillConstMasterDropDown("EMPINFO", "ESIC_FLAG", objemployee.esic_flag);
            // Sorts remark options by the number before the first '-' in each value, so "10-..."
            // comes after "2-...". A value with no '-' is sorted by the number at the start of
            // the whole value.
            var esicRemarks = CommonController.FillConstMasterDropDown("EMPINFO", "EsicRemarks", objemployee.EsicRemarks)?.OrderBy(x => Conversion.Val(x.Value.IndexOf('-') < 0 ? x.Value : x.Value.Substring(0, x.Value.IndexOf('-'))));
            ViewBag.EmpStatus = CommonController.FillConstMasterDropDown("EMPINFO", "EMPSTATUS", objemployee.EmpStatus);
            ViewBag.WebFlag = CommonController.FillConstMasterDropDown("EMPINFO", "WEBFLAG", objemployee.WebFlag);
            // Null is passed as the selected value, so neither milestone list has a preselected
            // option.
            ViewBag.ME_COMPLETED = CommonController.FillConstMasterDropDown("MilestoneInfo", "ME_COMPLETED", null);
            ViewBag.ME_FLAG = CommonController.FillConstMasterDropDown("MilestoneInfo", "ME_FLAG", null);
            // Always set to "false" here, whatever employee is loaded.
            ViewBag.IsEmplyoeeExists = "false";
            ViewBag.Compid = FillUserInfo(objemployee.Compid, ref eCode);
            ViewBag.VaccineName = CommonController.FillVaccineConstDropDown(objemployee.VaccineName);
            // Null if the constant master returned no list, because of the null-conditional call
            // when the remarks were sorted.
            ViewBag.EsicRemarks = esicRemarks;
            // The three uploaders share the same folder and allowed extensions; each takes its own
            // certificate field as both the saved and the user file name, and its own suffix.
            FileUploder fileUploader = new FileUploder
            {
                uploadPath = CommonController.EmployeeCovidCertiPath,
                savedFileName = objemployee.Vac1Certi,
                userFileName = objemployee.Vac1Certi,
                fileNameSuffix = CovidCert1Suffix,
                AcceptedExtensions = AllowedExtensionsForCerti
            };

            ViewBag.CovidCertificate1 = fileUploader;
            fileUploader = new FileUploder
            {
                uploadPath = CommonController.EmployeeCovidCertiPath,
                savedFileName = objemployee.Vac2Certi,
                userFileName = objemployee.Vac2Certi,
                fileNameSuffix = CovidCert2Suffix,
                AcceptedExtensions = AllowedExtensionsForCerti
            };
            ViewBag.CovidCertificate2 = fileUploader;


            fileUploader = new FileUploder
            {
                uploadPath = CommonController.EmployeeCovidCertiPath,
                savedFileName = objemployee.BoosterVac1Certi,
                userFileName = objemployee.BoosterVac1Certi,
                fileNameSuffix = CovidCert3Suffix,
                AcceptedExtensions = AllowedExtensionsForCerti
            };
            ViewBag.CovidCertificate3 = fileUploader;


            // Overwrites the group list on the passed-in employee, so the caller's model carries
            // it after this call.
            objemployee.lstGroupMultiMast = GetGroupMultiMastDetails(objemployee.emp_code);
            // True only if at least one group entry has IsMendatory equal to 1.
            ViewBag.IsMultiGroup = objemployee?.lstGroupMultiMast != null && objemployee.lstGroupMultiMast.Any(x => x.IsMendatory == 1);

            AppSetUpManager appSetUpManager = new AppSetUpManager(objSpineUserIdentity);
            List<AppSetUp> AppSetups = appSetUpManager.GetList("Masters");
            
            ViewBag.ModifyExistingEmpNameFormat = AppSetUpManager.GetSetupValue(AppSetups, "ModifyExistingEmpNameFormat");
            ViewBag.EmpNameFormat = AppSetUpManager.GetSetupValue(AppSetups, "EmpNameFormat");
            int MinimumAge = 0;
            // If the setting is missing or not a number, TryParse leaves 0, which triggers the
            // fallback below.
            int.TryParse(AppSetUpManager.GetSetupValue(AppSetups, "MinimumAge") ?? "", out MinimumAge);
            if (MinimumAge == 0)
                int.TryParse(AppSetups.Where(x => x.SetupType.ToLower() == "MinimumAge".ToLower())?.FirstOrDefault()?.DefaultValue ?? "", out MinimumAge);
            ViewBag.MinimumAge = MinimumAge;
            // Only employees with a positive code get these flags; for others, IsSalaryProcessed,
            // IsProcessedByType, EmpCodeRestrict and CompWiseLetterTemplate are not set at all.
            if (objemployee.emp_code > 0)
            {
                string processDate = "";
                objSalaryMonthManager = new SalaryMonthManager(objSpineUserIdentity);

                bool IsSalaryProcessed = objSalaryMonthManager.CheckEmployeeSalaryIsProcessed(objemployee.emp_code, Convert.ToDateTime(objemployee.do_join), ref processDate);
                ViewBag.IsSalaryProcessed = IsSalaryProcessed;

                // Reuses processDate from the previous call and passes an extra true argument,
                // checking from ProcessStartDt instead of the join date.
                bool IsProcessedByType = objSalaryMonthManager.CheckEmployeeSalaryIsProcessed(objemployee.emp_code, Convert.ToDateTime(objemployee.ProcessStartDt), ref processDate, true);
                ViewBag.IsProcessedByType = IsProcessedByType;

                
                // EmpCodeRestrict follows IsSalaryProcessed only when the setting is exactly "1";
                // any other value, including a missing one, gives false.
                if (AppSetUpManager.GetSetupValue(AppSetups, "EmpCodeRestrict") == "1")
                    ViewBag.EmpCodeRestrict = IsSalaryProcessed;
                else
                    ViewBag.EmpCodeRestrict = false;
                if (AppSetUpManager.GetSetupValue(AppSetups, "CompWiseLetterTemplate") == "1")
                {
                    objLetterMailLogManager = new LetterMailLogManager(objSpineUserIdentity);
                    List<LetterMailLog> AddTemplateNameList = new List<LetterMailLog>();
                    // With eCode "C01" the prefix is "C01_", so only files named like
                    // "C01_Offer.docx" are picked up.
                    var CompIdTemplatePrefix = $"{eCode}_";
                    // Loads this employee's mail log into a controller member and uses it below to
                    // mark which templates already have a log entry.
                    lstLetterMailLog = objLetterMailLogManager.GetList(objemployee.emp_code);

                    if (Directory.Exists(CommonController.GetServerMapPath(CommonController.LetterWritingTemplatePath)))
                    {
                        var FileList = Directory.GetFiles(CommonController.GetServerMapPath(CommonController.LetterWritingTemplatePath))
                             ?.Where(path => Path.GetFileName(path).StartsWith(CompIdTemplatePrefix));
                        if (FileList != null && FileList.Count() > 0)
                        {
                            foreach (string path in FileList)
                            {
                                // Replace removes every occurrence of the prefix, not only the
                                // leading one: "C01_Offer" gives "Offer".
                                string templateName = Path.GetFileNameWithoutExtension(path).Replace(CompIdTemplatePrefix, "");
                                // SrNo is 1 when a log row matches this employee, company and
                                // template, and 0 otherwise; if the log list is null, Exists
                                // yields null and Convert.ToInt32 turns it into 0.
                                var SrNo = Convert.ToInt32(lstLetterMailLog?.Exists(x => x.Emp_Code == objemployee.emp_code && x.CompId == objemployee.Compid && x.TemplateName == templateName));
                                AddTemplateNameList.Add(new LetterMailLog()
                                {
                                    TemplateName = templateName,
                                    SrNo = SrNo
                                });
                            }
                        }
                    }
                    // Scans a second template folder with the same prefix rule; a name present in
                    // both folders appears twice in the checklist.
                    if (Directory.Exists(CommonController.GetServerMapPath(CommonController.DocxBuilderTemplatePath)))
                    {
                        var FileList = Directory.GetFiles(CommonController.GetServerMapPath(CommonController.DocxBuilderTemplatePath))
                             ?.Where(path => Path.GetFileName(path).StartsWith(CompIdTemplatePrefix));
                        if (FileList != null && FileList.Count() > 0)
                        {
                            foreach (string path in FileList)
                            {
                                string templateName = Path.GetFileNameWithoutExtension(path).Replace(CompIdTemplatePrefix, "");
                                var SrNo = Convert.ToInt32(lstLetterMailLog?.Exists(x => x.Emp_Code == objemployee.emp_code && x.CompId == objemployee.Compid && x.TemplateName == templateName));
                                AddTemplateNameList.Add(new LetterMailLog()
                                {
                                    TemplateName = templateName,
                                    SrNo = SrNo
                                });
                            }
                        }
                    }
                    ViewBag.LetterChecklist = AddTemplateNameList;
                    ViewBag.CompWiseLetterTemplate = true;
                }
                else
                    ViewBag.CompWiseLetterTemplate = false;
            }
            objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
            // Takes distinct col_code values, so a code returned for several variables appears
            // once; a null at any step leaves ColumnSetup empty.
            List<string> VarList = objSalaryColumnManager?.GetVariables(0)?.Select(x => x.col_code)?.Distinct()?.ToList();
            if (VarList != null)
            {
                foreach (var item in VarList)
                {
                    months.Add(new SelectListItem() { Value = item, Text = item });
                }
            }
            ViewBag.ColumnSetup = months;
            ViewBag.Months = CommonController.ListMonths();
            GetDropDownOfPersonalDetails(objemployee);
            GetDropDownQualification(objemployee);
            GetFamilyDropDown(objemployee);
            GetVisaInfoDropDown(objemployee);
            GetBankDropDown(objemployee);
            GetPolicyDetailDropDown(objemployee);
            GetLanguageDropDown();
            GetSkillDropDown(objemployee);
            GetNomineeDropDown();
            objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
            Dictionary<string, string> dic = objEmployeeManager.GetHRMSList(true);

            List<Int32> SelectedItm = new List<int>();
            // Turns the stored group id string into integers so the matching roles are preselected
            // in the multi-select.
            SelectedItm = CsharpHelper.ConvertToListInt(objemployee.WebUserGroupIds);
            // The option values come from the dictionary values and the displayed text from its
            // keys.
            ViewBag.HRMSRole = new MultiSelectList(dic, "value", "key", SelectedItm);


            List<SelectListItem> sponsorIdList = new List<SelectListItem>();
            List<SelectListItem> countryIdList = new List<SelectListItem>();

            SponsorManager sponsorManager = new SponsorManager(objSpineUserIdentity);
            CountryManager countryManager = new CountryManager(objSpineUserIdentity);
            List<Sponsor> sponsorList = sponsorManager.GetList();
            List<Country> countryList = countryManager.GetList();

            if (sponsorList != null && sponsorList.Count > 0)
            {
                foreach (Sponsor item in sponsorList)
                {
                    // Option values are strings, so the preselection below is matched on the
                    // converted sponsor id text.
                    sponsorIdList.Add(new SelectListItem
                    {
                        Text = item.SponsorName,
                        Value = Convert.ToString(item.SponsorId_UAE)
                    });
                }
            }
            if (countryList != null && countryList.Count > 0)
            {
                foreach (Country item in countryList)
                {
                    countryIdList.Add(new SelectListItem
                    {
                        Text = item.CountryName,
                        Value = Convert.ToString(item.CountryId)
                    });
                }
            }

            // Requires objEmpInfo_Int to be non-null; this line and the next four dereference it
            // directly.
            ViewBag.SponsorId_UAE = new SelectList(sponsorIdList, "Value", "Text", objemployee.objEmpInfo_Int.SponsorId_UAE);
            ViewBag.CountryId_UAE = new SelectList(countryIdList, "Value", "Text", objemployee.objEmpInfo_Int.CountryId);
            ViewBag.PayMode_UAE = CommonController.FillConstMasterDropDown("EmpInfo_Int", "PayMode_UAE", objemployee.objEmpInfo_Int.PayMode_UAE);
            ViewBag.ExitType_UAE = CommonController.FillConstMasterDropDown("EmpInfo_Int", "ExitType_UAE", objemployee.objEmpInfo_Int.ExitType_UAE);
            ViewBag.ContractType_UAE = CommonController.FillConstMasterDropDown("EmpInfo_Int", "ContractType_UAE", objemployee.objEmpInfo_Int.ContractType_UAE);

            var ReviewerReqList = new AppSetUpManager(objSpineUserIdentity);
            var ReviewerReq = ReviewerReqList.GetItem("Masters", "ReviewerReq");
            // Conversion.Val turns "1" into 1, which becomes true, while a missing row or value
            // gives "" and then 0, which becomes false; any other non-zero number also counts as
            // true.
            ViewBag.ReviewerReq = Convert.ToBoolean((Conversion.Val(ReviewerReq?.SetupValue ?? "")));
        }
    }
}
