/*
 * Gathers everything the spreadsheet builder needs for one run and extracts the salary macros a
 * spreadsheet template uses. GetCommonData loads the macro catalogue and splits it into salary,
 * employee and header macros. It turns the macros the template asks for into two field lists, one
 * for the employee query and one for the salary query. It then fills its ref outputs: the employee
 * and salary tables, the chosen and previous salary months, constants, company, sponsor,
 * currencies, banks and, on request, daily attendance. GetXMLMacroList reads an XML template,
 * collects the "@@" macros from its trailing rows and returns the field names of the salary macros
 * among them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Xml;
using SpinePayCommon.BO;
using DaldeNix.BLL;
using DaldeNix.BLL.Attend;
using System.Runtime.Serialization.Formatters.Binary;

using System.Xml.XPath;
using DaldeNix.BO;

namespace DaldeNix.BLL.ReportWriter
{
    public partial class XLBuilderManager
    {
        #region XLBuilderMacro

        /// <summary>
        /// Results go back only through the ref parameters; msg receives any message from the
        /// report writer query. The filter objects passed in are changed in place:
        /// BasedOnMasterActual, BaseOnMasterActual, BaseOnMasterLatest and, with attendance,
        /// EmployeeID, so callers see those values afterwards.
        /// </summary>
        private void GetCommonData(ReportFilters objReportFilters, DraroTro.BO.StandardFilters objStandardFilters, List<string> macroList, List<string> headerMacroList, bool includeSalary, bool includeStructure, bool includeAttendence, bool includeFNF, ref string msg, ref List<MacroMaster> lstSalaryMacro, ref List<MacroMaster> lstEmployeeMacro, ref List<MacroMaster> headerMacro, ref DataTable salaryDt, ref DataTable empDt, ref List<DraroTro.BO.Salary.ConstantMaster> constList, ref DraroTro.BO.Company objCompany, ref List<DraroTro.BO.Attend.DailyAtten> lstDailyAtten, ref List<DraroTro.BO.Attend.DailyAtten> lstDailyAttenPrev, ref List<DraroTro.BO.Currency> lstCurrency, ref DraroTro.BO.Salary.SalaryMonth objSalaryMonth, ref DraroTro.BO.Salary.SalaryMonth objSalaryMonthPrev, ref List<MacroMaster> lstMacro,ref DraroTro.BO.Sponsor sponsor,ref List<DraroTro.BO.Bank> lstBank)
        {
            SpinePayCommon.BLL.MacroMasterManager objMacroMasterManager = new SpinePayCommon.BLL.MacroMasterManager(objSpineUserIdentity);
            DaldeNix.BLL.SalaryMonthManager objSalaryMonthManager = new DaldeNix.BLL.SalaryMonthManager(objSpineUserIdentity);
            DraroTro.BLL.EmployeeManager objEmployeeManager = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);
            DaldeNix.BLL.ReportWriter.ReportWriterManager objReportWriterManager = new DaldeNix.BLL.ReportWriter.ReportWriterManager(objSpineUserIdentity);
            ConstantMasterManager objConstantMasterManager = new ConstantMasterManager(objSpineUserIdentity);
            DraroTro.BLL.CompanyManager objCompanyManager = new DraroTro.BLL.CompanyManager(objSpineUserIdentity);
            List<Dictionary<string, object>> lstFilterFields = new List<Dictionary<string, object>>();
            Dictionary<string, object> filterValues = new Dictionary<string, object>();
            DraroTro.BLL.CurrencyManager objCurrencyManager = new DraroTro.BLL.CurrencyManager(objSpineUserIdentity);
            DaldeNix.BLL.Attend.DailyAttenManager objDailyAttenManager = new DaldeNix.BLL.Attend.DailyAttenManager(objSpineUserIdentity);

            DraroTro.BO.Currency oCurrency = new DraroTro.BO.Currency();
            DraroTro.BLL.SponsorManager objSponsorManager = new DraroTro.BLL.SponsorManager(objSpineUserIdentity);
            DraroTro.BLL.BankManager objBankManager = new DraroTro.BLL.BankManager(objSpineUserIdentity);
            // Transfer and promotion tables, always compared case-insensitively against a macro's
            // TabName; they count as employee macros in both branches of the split below.
            List<string> lstTrfTbl = new List<string>()
            {
             "UnitTrf","DeptTrf","CategoryTrf","DesigTrf","DivisionTrf","GroupTrf","EmpTransfer","promot"
            };
            
            // The sponsor is loaded only when SponsorID is set; otherwise the ref keeps whatever
            // the caller passed. Convert.ToInt32 throws on a non-numeric id.
            if (!string.IsNullOrEmpty(objStandardFilters.SponsorID))
            {
                sponsor = objSponsorManager.GetItem(Convert.ToInt32(objStandardFilters.SponsorID));
            }

            // Structure mode forces the non-master-actual branch of the macro split below, so this
            // must run before that split.
            if (includeStructure)
            {
                objStandardFilters.BasedOnMasterActual = false;
            }

            lstMacro = objMacroMasterManager.GetMacroMaster("XLBuilder", true);

            lstCurrency = objCurrencyManager.GetList();
            macroList = macroList.Distinct().ToList();
            headerMacroList = headerMacroList?.Distinct().ToList();
            // Without attendance, DAYSSAL macros are removed before the split, so no day-based
            // salary column can be requested.
            if (!includeAttendence)
            {
                lstMacro = lstMacro.Where(x => x.TabName != "DAYSSAL").ToList();
            }

            // Extra macros for the selected options are appended after the DAYSSAL removal, so
            // that removal does not touch them.
            lstMacro.AddRange(GetMacroList(includeSalary, includeStructure, includeAttendence, includeFNF));

            #region Common

            // The split decides which query serves the org master tables. When BasedOnMasterActual
            // is true, group, category, unit, division, branch, department and grade fields go
            // with the salary rows. Otherwise they go with the employee rows. TabName matches are
            // case-sensitive except statemast, multigroup, user_info and the transfer tables. With
            // master-actual on, DesigMaster appears in both lists.
            if (objStandardFilters.BasedOnMasterActual)
            {
                lstSalaryMacro =
                    lstMacro.Where(x => !string.IsNullOrEmpty(x.TabName) && (x.TabName == "ALLOWSAL" || x.TabName == "DAYSSAL" || x.TabName == "DEDSAL" || x.TabName == "VARSAL" || x.TabName == "EmpGroup" || x.TabName == "EmpCategory" || x.TabName == "EmpUnit" || x.TabName == "DesigMaster" || x.TabName == "DivisionMaster" || (x.FieldName == "emp_t_code" && x.FieldAlias == "Details") || x.TabName == "empbranch" || x.TabName == "empdept" || x.TabName == "empgrade")).ToList();

                lstEmployeeMacro =
                    lstMacro.Where(x => !string.IsNullOrEmpty(x.TabName) &&
                    ((x.TabName == "empinfo" || x.TabName == "empuserlogin" || x.TabName == "EmpUserLogin" || x.TabName == "EmpInfo_Int" || x.TabName == "bankmaster" || x.TabName == "PersonalDetail" || x.TabName == "BankDetail" || x.TabName == "SponsorMaster"
                    || (x.TabName.ToLower() == "statemast") || (x.TabName.ToLower() == "multigroup") || (x.TabName.ToLower() == "user_info") || x.TabName == "DesigMaster") || lstTrfTbl.Any(a => a.ToLower() == x.TabName.ToLower()))
                    ).ToList();
            }
            else
            {
                lstSalaryMacro =
                    lstMacro.Where(x => !string.IsNullOrEmpty(x.TabName) && (x.TabName == "ALLOWSAL" || x.TabName == "DAYSSAL" || x.TabName == "DEDSAL" || x.TabName == "VARSAL" || (x.FieldName == "emp_t_code" && x.FieldAlias == "Details"))).ToList();
                lstEmployeeMacro =
                    lstMacro.Where(x => !string.IsNullOrEmpty(x.TabName) && (
                    (x.TabName == "empinfo" || x.TabName == "DesigMaster" || x.TabName == "DivisionMaster" || x.TabName == "EmpGroup" || x.TabName == "EmpCategory" || x.TabName == "EmpUnit"
                    || x.TabName == "empuserlogin" || x.TabName == "EmpUserLogin" || x.TabName == "EmpInfo_Int" || x.TabName == "bankmaster" || x.TabName == "PersonalDetail" || x.TabName == "BankDetail" || x.TabName == "SponsorMaster"
                                        || x.TabName == "empbranch" || x.TabName == "empdept" || x.TabName == "empgrade" || (x.TabName.ToLower() == "statemast") || (x.TabName.ToLower() == "multigroup") || (x.TabName.ToLower() == "user_info")
                                    )
                                    || lstTrfTbl.Any(a => a.ToLower() == x.TabName.ToLower())
                    )
                    ).ToList();
            }

            #endregion Common

            // Header macros are taken from the whole catalogue by FieldAlias "Header", regardless
            // of the salary/employee split.
            headerMacro =
               lstMacro.Where(x => x.FieldAlias == "Header").ToList();

            List<PageField> allFields = new List<PageField>();
            List<PageField> extraFilters = new List<PageField>();

            if (includeStructure)
            {
                // In structure mode the day_present_cal field is dropped from the salary fields.
                lstSalaryMacro = lstSalaryMacro.Where(x => x.FieldName.ToLower() != "day_present_cal").ToList();
            }

            // macroList is a new list after Distinct, so this addition stays local and the
            // caller's list is unchanged. The employee code macro is always requested.
            if (!macroList.Contains("@@emp_t_code"))
            {
                macroList.Add("@@emp_t_code");
            }

            if (!macroList.Contains("@@emp_t_code"))
            {
                macroList.Add("@@emp_t_code");
            }

            // A salary macro becomes a field only when its lowercased name is in macroList, so
            // macroList entries must already be lowercase, such as "@@emp_t_code".
            int SalaryMacroCount = lstSalaryMacro.Count;
            for (int i = 0; i < SalaryMacroCount; i++)
            {
                MacroMaster macro = lstSalaryMacro[i];
                if (macroList.Contains(macro.MacroName.ToLower()))
                {
                    // In structure mode every field except emp_t_code is read from emppay. The
                    // caption is the uppercased FieldName unless the field is paidin with a
                    // caption set. For example, FieldName "Paidin" with caption "Month" gives
                    // "MONTH", while "basic" with caption "Basic Pay" gives "BASIC".
                    allFields.Add(new PageField()
                    {
                        TabName = includeStructure && macro.FieldName.ToLower() != "emp_t_code" ? "emppay" : macro.TabName,
                        FieldName = macro.FieldName,
                        DefaultCaption = macro.FieldName,
                        ColType = macro.ColType,
                        FieldCaption = string.IsNullOrEmpty(macro.FieldCaption) || macro.FieldName.ToLower() != "paidin" ? macro.FieldName.ToUpper() : macro.FieldCaption.ToUpper()
                    });
                }
            }

            int EmpMacroCount = lstEmployeeMacro.Count;
            for (int i = 0; i < EmpMacroCount; i++)
            {
                MacroMaster empMacro = lstEmployeeMacro[i];
                if (macroList.Contains(empMacro.MacroName.ToLower()))
                {
                    // A TransferDate field on a transfer table keeps its macro's own caption;
                    // other employee fields get an empty caption.
                    if (lstTrfTbl.Any(x => x.ToLower() == empMacro.TabName.ToLower() && empMacro.FieldName.ToLower() == "TransferDate".ToLower()))
                    {
                        extraFilters.Add(new PageField()
                        {
                            TabName = empMacro.TabName,
                            FieldName = empMacro.FieldName,
                            DefaultCaption = empMacro.FieldName.ToUpper(),
                            FieldCaption = empMacro.FieldCaption,
                            ColType = empMacro.ColType

                        });
                    }
                    else if (empMacro.FieldName.ToLower() == "taxregime_" && empMacro.TabName.ToLower() == "empuserlogin")
                    {
                        extraFilters.Add(new PageField()
                        {
                            TabName = "EmpUserLogin",
                            FieldName = "Taxregime_2021",
                            DefaultCaption = "Taxregime_2021",
                            FieldCaption = "Taxregime_2021"
                        });
                        extraFilters.Add(new PageField()
                        {
                            TabName = "EmpUserLogin",
                            FieldName = "TaxRegime_2122",
                            DefaultCaption = "TaxRegime_2122",
                            FieldCaption = "TaxRegime_2122"
                        });
                        extraFilters.Add(new PageField()
                        {
                            TabName = "EmpUserLogin",
                            FieldName = "Taxregime_2223",
                            DefaultCaption = "Taxregime_2223",
                            FieldCaption = "Taxregime_2223"
                        });
                        extraFilters.Add(new PageField()
                        {
                            TabName = "EmpUserLogin",
                            FieldName = "Taxregime_2324",
                            DefaultCaption = "Taxregime_2324",
                            FieldCaption = "Taxregime_2324"
                        });
                        extraFilters.Add(new PageField()
                        {
                            TabName = "EmpUserLogin",
                            FieldName = "Taxregime_2425",
                            DefaultCaption = "Taxregime_2425",
                            FieldCaption = "Taxregime_2425"
                        });
                        extraFilters.Add(new PageField()
                        {
                            TabName = "EmpUserLogin",
                            FieldName = "Taxregime_2526",
                            DefaultCaption = "Taxregime_2526",
                            FieldCaption = "Taxregime_2526"
                        });
                        extraFilters.Add(new PageField()
                        {
                            TabName = "EmpUserLogin",
                            FieldName = "Taxregime_2627",
                            DefaultCaption = "Taxregime_2627",
                            FieldCaption = "Taxregime_2627"
                        });
                    }
                    else
                    {
                        // The empinfo bankid field is given the caption "StatutoryBankId"; every
                        // other field here gets an empty caption.
                        extraFilters.Add(new PageField()
                        {
                            TabName = empMacro.TabName,
                            FieldName = empMacro.FieldName,
                            DefaultCaption = empMacro.FieldName.ToUpper(),
                            FieldCaption = empMacro.FieldName.ToLower() == "bankid" && empMacro.TabName.ToLower() == "empinfo" ? "StatutoryBankId" : "",
                            ColType = empMacro.ColType
                        });
                    }
                }
            }

            // emp_code goes into both field lists, so both result tables carry an EMP_CODE column;
            // the attendance step later reads it from empDt.
            PageField pgField = new PageField()
            {
                TabName = "empinfo",
                FieldName = "emp_code",
                FieldCaption = "EMP_CODE"
            };

            extraFilters.Add(pgField);
            allFields.Add(pgField);
            // photo is requested for the employee query only.
            pgField = new PageField()
            {
                TabName = "empinfo",
                FieldName = "photo",
                FieldCaption = "photo"
            };

            extraFilters.Add(pgField);
            
            // Each "@@...filter" header macro adds the matching master name field to the employee
            // query. pgField is reassigned each time, which matters for the allFields addition
            // after this block.
            if (headerMacroList != null && headerMacroList.Count > 0)
            {
                if (headerMacroList.Contains("@@gradefilter"))
                {
                    pgField = new PageField()
                    {
                        TabName = "empinfo",
                        FieldName = "gr_code",
                        FieldCaption = "gradefilter"
                    };

                    extraFilters.Add(pgField);
                }

                if (headerMacroList.Contains("@@branchfilter"))
                {
                    pgField = new PageField()
                    {
                        TabName = "empinfo",
                        FieldName = "br_code",
                        FieldCaption = "branchfilter"
                    };

                    extraFilters.Add(pgField);
                }

                if (headerMacroList.Contains("@@departmentfilter"))
                {
                    pgField = new PageField()
                    {
                        TabName = "empinfo",
                        FieldName = "dept",
                        FieldCaption = "departmentfilter"
                    };
                    extraFilters.Add(pgField);
                }

                if (headerMacroList.Contains("@@designationfilter"))
                {
                    pgField = new PageField()
                    {
                        TabName = "DesigMaster",
                        FieldName = "DesigName",
                        FieldCaption = "designationfilter"
                    };
                    extraFilters.Add(pgField);
                }

                if (headerMacroList.Contains("@@divisionfilter"))
                {
                    pgField = new PageField()
                    {
                        TabName = "DivisionMaster",
                        FieldName = "DivisionName",
                        FieldCaption = "divisionfilter"
                    };
                    extraFilters.Add(pgField);
                }

                if (headerMacroList.Contains("@@unitfilter"))
                {
                    pgField = new PageField()
                    {
                        TabName = "EmpUnit",
                        FieldName = "UnitName",
                        FieldCaption = "unitfilter"
                    };
                    extraFilters.Add(pgField);
                }

                if (headerMacroList.Contains("@@categoryfilter"))
                {
                    pgField = new PageField()
                    {
                        TabName = "EmpCategory",
                        FieldName = "CategoryName",
                        FieldCaption = "categoryfilter"
                    };
                    extraFilters.Add(pgField);
                }

                if (headerMacroList.Contains("@@projectfilter"))
                {
                    pgField = new PageField()
                    {
                        TabName = "EmpGroup",
                        FieldName = "GroupName",
                        FieldCaption = "projectfilter"
                    };
                    extraFilters.Add(pgField);
                }
            }

            // pgField is whatever was assigned last. That is photo when no header filter matched,
            // or else the last matching filter. For example, with "@@branchfilter" and
            // "@@unitfilter" present, EmpUnit.UnitName is added here.
            allFields.Add(pgField);
            // Currency id is always fetched with the employee rows as a MASTER column.
            extraFilters.Add(new PageField()
            {
                TabName = "EMPPAY",
                FieldName = "CurrencyId",
                FieldCaption = "CurrencyId",
                DefaultCaption = "CurrencyId",
                ColType = "MASTER"
            });

            // The pay month column (Paidin, captioned mnth_year) comes from emppay in structure
            // mode and from allowsal otherwise. It is added when the template has no
            // "@@salarymonth" macro and again when salary is not included, so both conditions can
            // add it.
            if (!macroList.Contains("@@salarymonth"))
            {
                allFields.Add(new PageField() { TabName = includeStructure ? "emppay" : "allowsal", FieldName = "Paidin", DefaultCaption = "mnth_year", FieldCaption = "mnth_year" });
            }

            if (!includeSalary)
            {
                allFields.Add(new PageField() { TabName = includeStructure ? "emppay" : "allowsal", FieldName = "Paidin", DefaultCaption = "mnth_year", FieldCaption = "mnth_year" });
            }
            // Notes come from atten1 and are only available outside structure mode.
            if (macroList.Contains("@@notes") && !includeStructure)
            {
                allFields.Add(new PageField() { TabName = "atten1", FieldName = "notes", DefaultCaption = "Notes", FieldCaption = "Notes" });
            }

            // Filters and ReportFilters hold the caller's objects, not copies, so the later
            // changes through fAandF alter them.
            FilterAndFields fAandF = new FilterAndFields();
            fAandF.PageFieldList = extraFilters;
            fAandF.Filters = objStandardFilters;
            fAandF.ReportFilters = objReportFilters;
            if (!string.IsNullOrWhiteSpace(objStandardFilters.ExtraFilterCond))
            {
                fAandF.ExtraFilterCondition.FilterCondition = objStandardFilters.ExtraFilterCond;
            }
            // A specific pay mode is appended as a SQL condition, with single quotes doubled
            // inside the literal. For example, "Bank" adds " and empinfo.mode = 'Bank' ". Nothing
            // is added for null, empty or "all" in any case.
            if (fAandF.ReportFilters.payMode!=null && fAandF.ReportFilters.payMode.ToLower() != "all" && fAandF.ReportFilters.payMode != "")
            {
                fAandF.ExtraFilterCondition.FilterCondition = fAandF.ExtraFilterCondition.FilterCondition + " and empinfo.mode = '" + fAandF.ReportFilters.payMode.Replace("'", "''") + "' ";
            }
                  
            
            // The salary month record for the report's starting month; the previous month is
            // derived from it.
            objSalaryMonth = objSalaryMonthManager.GetItem(objReportFilters.fromMnth_year);


            int cmonth = 0;
            int cyear = 0;
            // January wraps to December of the year before: month 1 of year Y gives month 12 of
            // Y-1. Month 5 gives month 4 of the same year.
            cmonth = objSalaryMonth.mnth == 1 ? 12 : (int)objSalaryMonth.mnth - 1;
            cyear = objSalaryMonth.mnth == 1 ? objSalaryMonth.year - 1 : (int)objSalaryMonth.year;


            objSalaryMonthPrev = objSalaryMonthManager.GetItem(SylaTec.CommonFunctions.MonthYear(cyear, cmonth));

            // An empty SalaryMonth replaces a missing previous month, so callers always get an
            // object.
            if (objSalaryMonthPrev == null)
            {
                objSalaryMonthPrev = new DraroTro.BO.Salary.SalaryMonth();
            }

            // The employee query always runs with BasedOnMasterActual off. Afterwards the caller's
            // value is restored, and ReportFilters is set so that BaseOnMasterLatest is always its
            // opposite.
            bool bmastActual = objStandardFilters.BasedOnMasterActual;
            fAandF.Filters.BasedOnMasterActual = false;

            empDt = objEmployeeManager.GetList(fAandF, 0);

            fAandF.Filters.BasedOnMasterActual = bmastActual;
            fAandF.ReportFilters.BaseOnMasterActual = bmastActual;
            fAandF.ReportFilters.BaseOnMasterLatest = !bmastActual;

            // The salary query uses allFields; the employee query above used extraFilters.
            fAandF.PageFieldList = allFields;
            salaryDt = new DataTable();



            // Structure-only runs read the salary fields through the employee manager, so they
            // come from emppay. With salary included, or with neither option, the report writer
            // query is used.
            if (includeSalary)
            {
                salaryDt = objReportWriterManager.GetReportWriterData(fAandF, ref msg);
            }
            else if (includeStructure)
            {
                salaryDt = objEmployeeManager.GetList(fAandF, 0);
            }
            else
            {
                salaryDt = objReportWriterManager.GetReportWriterData(fAandF, ref msg);
            }
            constList = objConstantMasterManager.GetList("empinfo", "");
            // Company is loaded only when CompId is set, with the same numeric conversion as the
            // sponsor id.
            if (!string.IsNullOrEmpty(objStandardFilters.CompId))
            {
                objCompany = objCompanyManager.GetItem(Convert.ToInt32(objStandardFilters.CompId));
            }

            // Without attendance, both attendance refs keep whatever the caller passed in.
            if (includeAttendence)
            {
                if (empDt != null && empDt.Rows.Count > 0)
                {
                    // Val reads the leading number of each EMP_CODE, so non-numeric codes become
                    // 0. The codes are joined with commas, for example "101,205", and limit the
                    // attendance queries to the employees just fetched. With no employee rows,
                    // EmployeeID is left as it was.
                    double[] EmpCodes = empDt.AsEnumerable().Select(row => Microsoft.VisualBasic.Conversion.Val(row["EMP_CODE"])).ToArray();
                    string empCodes = string.Join(",", EmpCodes);
                    objStandardFilters.EmployeeID = empCodes;
                }

                // Current attendance spans from the first day of fromMnth_year to the last day of
                // toMnth_year. The previous set covers the single month computed above.
                lstDailyAtten = objDailyAttenManager.GetList(objStandardFilters, SylaTec.CommonFunctions.GetStartDateOfMonth(objReportFilters.fromMnth_year), SylaTec.CommonFunctions.GetLastDateOfMonth(objReportFilters.toMnth_year));
                lstDailyAttenPrev = objDailyAttenManager.GetList(objStandardFilters, SylaTec.CommonFunctions.GetStartDateOfMonth(SylaTec.CommonFunctions.MonthYear(cyear, cmonth)), SylaTec.CommonFunctions.GetLastDateOfMonth(SylaTec.CommonFunctions.MonthYear(cyear, cmonth)));
            }
            // The bank list is loaded in every case, whatever options were chosen.
            lstBank = objBankManager.GetList();
        }


        /// <summary>
        /// Returns salary field names, not macro names. It returns an empty list on any error,
        /// including a file that cannot be loaded.
        /// </summary>
        public List<string> GetXMLMacroList(string tempPath)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(tempPath);
                XmlDocument orginalDoc = document;
                int i = 0;
                int j = 0;
                XmlNode RecNode = null;
                List<XmlNode> lstRecordset = new List<XmlNode>();
                List<string> macroList = new List<string>();
                List<string> docMacro = new List<string>();
                // Rows are taken from the whole document; the scan below goes from the last row
                // upward.
                XmlNodeList xmlRows = document.DocumentElement.GetElementsByTagName("Row");

                i = 0;
                bool isMacroRec = false;
                // Only the block of "@@" rows nearest the end is collected. Rows without macros
                // before the first macro row are skipped. Once a macro row has been found, the
                // first row above it without "@@" ends the scan.
                for (int count = xmlRows.Count - 1; count >= 0; count--)
                {
                    // An error on one row is swallowed and the scan moves to the next row up.
                    try
                    {
                        if (isMacroRec == true && !(xmlRows[count].InnerText.Contains("@@")))
                        {
                            break;
                        }
                        else
                        {
                            for (int p = 0; p < xmlRows[count].ChildNodes.Count; p++)
                            {
                                for (int q = 0; q < xmlRows[count].ChildNodes[p].ChildNodes.Count; q++)
                                    if (xmlRows[count].ChildNodes[p].ChildNodes[q].InnerText.Contains("@@"))
                                    {
                                        isMacroRec = true;
                                        RecNode = xmlRows[count].Clone();
                                        lstRecordset.Add(RecNode);
                                        i = count;
                                        // Going backward means removing the current row leaves the
                                        // lower indices unchanged. The removal changes only the
                                        // loaded document, which is not saved here.
                                        xmlRows[count].ParentNode.RemoveChild(xmlRows[count]);
                                        j = count - 1;
                                    }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }

                }

                foreach (XmlNode xN in lstRecordset)
                {
                    foreach (XmlElement xE in xN)
                    {
                        // Only the first child of each cell is checked, and its text is lowercased
                        // to match the lowercased MacroName comparison below.
                        if (xE.HasChildNodes && xE.ChildNodes[0].InnerText.Contains("@@"))
                        {
                            macroList.Add(xE.ChildNodes[0].InnerText.ToLower());
                        }
                    }
                }

                // Macros come from GetMacroList with only its second flag set. VARSAL macros are
                // kept only when their FieldAlias is "Details".
                List<MacroMaster> SalaryMacroList = GetMacroList(false, true, false, false).Where(x => x.TabName == "ALLOWSAL" || x.TabName == "DAYSSAL" || x.TabName == "DEDSAL" || (x.TabName == "VARSAL" && x.FieldAlias == "Details") ).ToList();

                foreach (MacroMaster macro in SalaryMacroList)
                {
                    if (macroList.Contains(macro.MacroName.ToLower()))
                    {
                        docMacro.Add(macro.FieldName);
                    }
                }

                return docMacro;
            }
            catch (Exception)
            {
                return new List<string>();
            }

        }

        #endregion XLBuilderMacro
    }
}
