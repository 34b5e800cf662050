/*
 * Builds a Form 16 preview by filling the value of each macro placeholder in a template list, and
 * saves Form 12BA perquisite rows for an employee. The preview method gathers its sources first:
 * the Form16 macro definitions, the Form16 setup flags, the signature, the previous-job salary and
 * one report row of employee fields. It then resolves each template macro from one of these
 * sources: a chosen tax figure, a Form16 property read by reflection, a column of the employee
 * row, a signature property, or a sum built from Form16 totals. Save12BA turns each expense into a
 * numbered Form12BA row and saves the rows one at a time, working through instance fields of the
 * class such as retVal, objForm12BA and objForm12BADB.
 */
using DaldeNix.DAL.Tax;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using Newtonsoft.Json;
using SylaTec;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BLL.EmployeeInfo;
using DraroTro.BO;
using DraroTro.BO.EmployeeInfo;
using DraroTro.BO.Tax;
using DraroTro.DAL;
using DaldeNix.BLL.Tax;
using System.Data;
using DaldeNix.DAL;
using System.Globalization;

namespace DaldeNix.BLL.Tax
{
    public partial class Form16Manager
    {
        /// <summary>
        /// Sets MacroValue on the templates passed in and returns that same list. A template whose
        /// macro name has no definition, or whose case matches no branch, keeps its existing value.
        /// Any exception is logged and gives null, so callers must treat null as failure rather
        /// than as an empty preview.
        /// </summary>
        public List<MacroTemplate> GetForm16DetailsForPreview(int emp_code, Form16 objForm16, List<MacroTemplate> lstMacroTemplate)
        {
            try
            {
                MacroMasterDB objMacroMasterDB = new MacroMasterDB(mCompanyCode);
                CompanyDB objCompanyDB = new CompanyDB(mCompanyCode, objSpineUserIdentity);
                SalarySlipDB objSalarySlipDB = new SalarySlipDB(mCompanyCode);
                EmployeeReportWriterDB objEmployeeReportWriterDB = new EmployeeReportWriterDB(mCompanyCode, objSpineUserIdentity);
                SignatureDB objSignatureDB = new SignatureDB(mCompanyCode);
                AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
                PreviousJobSalaryManager objPreviousJobSalaryManager = new PreviousJobSalaryManager(objSpineUserIdentity);
                // The previous-job record for the year is used only as a presence check at the tax
                // choice below. When it is null, the plain tax, surcharge and cess are used.
                PreviousJobSalary objPreviousJobSalary = objPreviousJobSalaryManager.GetItem(emp_code, objForm16.ForYear);
                Signature objSignature = objSignatureDB.GetItem(objForm16.SignId);
                // The definitions are ordered by Srno, and the lookup at the template loop takes
                // the first case-insensitive name match. If two definitions share a name, the one
                // with the lower Srno wins.
                List<MacroMaster> lstMacroMaster = objMacroMasterDB.GetMacroMaster("Form16", false).OrderBy(a => a.Srno).ToList();
                List<AppSetUp> objSetupList = objAppSetUpManager.GetList("Form16", false);
                // These flags are used as follows: Form16Date picks the resignation or leaving
                // date for ToDate, PrintSection10 hides that macro, PrintPCCompName title-cases
                // the company name, and EmpTANForm16 takes the TAN from the Form16 object.
                int dateFormat = Convert.ToInt32(AppSetUpManager.GetSetupValue(objSetupList, "Form16Date"));
                int HidePrintField = Convert.ToInt32(AppSetUpManager.GetSetupValue(objSetupList, "PrintSection10"));
                int PrintPCCompName = Convert.ToInt32(AppSetUpManager.GetSetupValue(objSetupList, "PrintPCCompName"));
                string EmpTANForm16Field = Convert.ToString(AppSetUpManager.GetSetupValue(objSetupList, "EmpTANForm16Field"));
                int EmpTANForm16 = Convert.ToInt32(AppSetUpManager.GetSetupValue(objSetupList, "EmpTANForm16"));

                List<MacroTemplate> lstResult = new List<MacroTemplate>();

                // Fields in this list are matched by FieldName when a Form16 property is read, and
                // a zero value for one of them prints "hidden" instead of a formatted number.
                List<MacroMaster> lstMacroToHide = GetZeroMacroToHide(objForm16.ForYear, Convert.ToBoolean(objForm16.IsNew));

                /* EXCLUDE ALL TABS DATA THAT IS NOT REQUIRED BY FORM 16 GENERATION*/
                List<PageField> lstPageField = new List<PageField>();
                // The ?. makes a definition with a null TabName compare unequal, so it is left out
                // of the employee query rather than throwing.
                var lstData = lstMacroMaster.Where(a => a.TabName?.ToUpper() == "EMPINFO" || a.TabName?.ToUpper() == "USER_INFO" || a.TabName?.ToUpper() == "DESIGMASTER" || a.TabName?.ToUpper() == "EMPUSERLOGIN").ToList();
                // These three columns are added so the employee row always carries the birth date
                // for the senior checks and the leaving and resignation dates for the ToDate rule,
                // even when no macro asks for them.
                lstData.Add(new MacroMaster() { FieldName = "do_birth", TabName = "empinfo" });
                lstData.Add(new MacroMaster() { FieldName = "do_left", TabName = "empinfo" });
                lstData.Add(new MacroMaster() { FieldName = "do_resign", TabName = "empinfo" });

                // Each year points @@IsNewRegime at the regime column for that financial year; for
                // example, ForYear 2024 reads Taxregime_2425. This rename must come before the
                // page-field loop: lstData holds the same MacroMaster objects, so if that macro
                // sits in an employee tab, the query then asks for the year's column.
                if (objForm16.ForYear == 2021)
                {
                    lstMacroMaster.Where(x => x.MacroName.ToLower() == "@@IsNewRegime".ToLower()).FirstOrDefault().FieldName = "Taxregime_2122";
                }
                if(objForm16.ForYear==2022)
                {
                    lstMacroMaster.Where(x => x.MacroName.ToLower() == "@@IsNewRegime".ToLower()).FirstOrDefault().FieldName = "Taxregime_2223";
                }
                if (objForm16.ForYear == 2023)
                {
                    lstMacroMaster.Where(x => x.MacroName.ToLower() == "@@IsNewRegime".ToLower()).FirstOrDefault().FieldName = "Taxregime_2324";
                }
                if (objForm16.ForYear == 2024)
                {
                    lstMacroMaster.Where(x => x.MacroName.ToLower() == "@@IsNewRegime".ToLower()).FirstOrDefault().FieldName = "Taxregime_2425";
                }
                if (objForm16.ForYear == 2025)
                {
                    lstMacroMaster.Where(x => x.MacroName.ToLower() == "@@IsNewRegime".ToLower()).FirstOrDefault().FieldName = "Taxregime_2526";
                }
                if (objForm16.ForYear == 2026)
                {
                    lstMacroMaster.Where(x => x.MacroName.ToLower() == "@@IsNewRegime".ToLower()).FirstOrDefault().FieldName = "Taxregime_2627";
                }
                foreach (MacroMaster data in lstData)
                {
                    // ColType is sent as the caption here and is also preferred as the column key
                    // when the row is read, so both sides use the same name.
                    lstPageField.Add(new PageField { TabName = data.TabName, FieldName = data.FieldName,FieldCaption=data.ColType });
                }

                FilterAndFields filtersAndFields= new FilterAndFields();
                filtersAndFields.Filters.EmployeeID = emp_code.ToString();
                filtersAndFields.PageFieldList = lstPageField;
                // Only the first row for the employee ID is used. dr can be null when nothing
                // matches, which the employee-tab branch checks before reading columns.
                DataRow dr = objEmployeeReportWriterDB.GetDataForReport(filtersAndFields, 0).AsEnumerable().FirstOrDefault();

                // To check whether employee is senior or super senior citizen
                TaxProjectionManager objTaxProjectionManager = new TaxProjectionManager(objSpineUserIdentity);
                // Both flags are written onto the Form16 object passed in, so the caller sees them
                // after the call. They are judged from the month and year of FromDate against the
                // birth date.
                objForm16.IsSeniorCitizen = objTaxProjectionManager.IsSeniorCitizen(CommonFunctions.MonthYear(objForm16.FromDate), Convert.ToDateTime(dr["do_birth"]));
                objForm16.IsSuperSeniorCitizen = objTaxProjectionManager.IsSuperSeniorCitizen(CommonFunctions.MonthYear(objForm16.FromDate), Convert.ToDateTime(dr["do_birth"]));

                int includePrevSalForm24Q = 0, PrevJob;

                // TryParse leaves 0 when a setting is missing or not numeric, which then counts as
                // "off" in the check below.
                int.TryParse(AppSetUpManager.GetSetupValue(objSetupList, "IncPrevSalForm24Q"), out includePrevSalForm24Q);
                int.TryParse(AppSetUpManager.GetSetupValue(objSetupList, "PrevJob"), out PrevJob);

                double tax = 0, surCharge = 0, cess = 0;


                // The figures that include the previous job are used only when including previous
                // salary is enabled, PrevJob is 0 and a previous-job record exists. In every other
                // case the current-job tax, surcharge and cess are used.
                if (includePrevSalForm24Q == 1 && PrevJob == 0 && objPreviousJobSalary != null)
                {
                    tax = objForm16.TaxWithPrev;
                    surCharge = objForm16.SurchargeWithPrev;
                    cess = objForm16.CessWithPrev;
                }
                else
                {
                    tax = objForm16.Tax;
                    surCharge = objForm16.SurCharge;
                    cess = objForm16.Cess;
                }


                foreach (MacroTemplate macroTemplate in lstMacroTemplate)
                {
                    MacroMaster objMacroMaster = lstMacroMaster.Where(a => a.MacroName.ToLower() == macroTemplate.MacroName.ToLower()).FirstOrDefault();
                    if (objMacroMaster != null)
                    {
                        if (!string.IsNullOrEmpty(objMacroMaster.FieldName))
                        {
                            // These three names are compared with exact case, unlike the
                            // case-insensitive lookup above. They print the chosen figures with
                            // field type 11, whatever type the definition holds.
                            if (objMacroMaster.MacroName == "@@Tax")
                                macroTemplate.MacroValue = objSalarySlipDB.formatData(tax, 11, "Tax");
                            else if (objMacroMaster.MacroName == "@@SurCharge")
                                macroTemplate.MacroValue = objSalarySlipDB.formatData(surCharge, 11, "SurCharge");
                            else if (objMacroMaster.MacroName == "@@Cess")
                                macroTemplate.MacroValue = objSalarySlipDB.formatData(cess, 11, "Cess");
                            else
                            {
                                // GetProperty matches the public property name with exact case. A
                                // FieldName that is not a Form16 property falls through to the
                                // tab-based sources below.
                                PropertyInfo propertyInfo = objForm16.GetType().GetProperty(objMacroMaster.FieldName);
                                if (propertyInfo != null)
                                {
                                    object objValue = null;
                                    if (objMacroMaster.FieldName == "ToDate")
                                    {
                                        // When the leaving date falls before the period end, the
                                        // certificate's end date is the separation date. Setting
                                        // Form16Date to 1 prints the resignation date and any
                                        // other value prints the leaving date. An empty leaving
                                        // date keeps the period end date.
                                        if (!string.IsNullOrEmpty(Convert.ToString(dr["do_left"])) && Convert.ToDateTime(dr["do_left"]) < Convert.ToDateTime(propertyInfo.GetValue(objForm16)))
                                        {
                                            if (dateFormat == 1)
                                            {
                                                objValue = dr["do_resign"];
                                            }
                                            else
                                            {
                                                objValue = dr["do_left"];
                                            }
                                        }
                                        else
                                        {
                                            objValue = propertyInfo.GetValue(objForm16);
                                        }
                                    }
                                    else
                                    {
                                        objValue = propertyInfo.GetValue(objForm16);

                                    }

                                    if (lstMacroToHide.Exists(a => a.FieldName == objMacroMaster.FieldName))
                                    {

                                        // A zero value prints "hidden" and anything else is
                                        // formatted; for example, 0 gives "hidden" and 1500 gives
                                        // the formatted amount. The value must convert to a
                                        // double, or the conversion throws into the catch.
                                        macroTemplate.MacroValue = (Convert.ToDouble(objValue) != 0 ? objSalarySlipDB.formatData(objValue, objMacroMaster.FieldTypeId, objMacroMaster.FieldName) : "hidden");
                                    }
                                    else
                                    {
                                        macroTemplate.MacroValue = objSalarySlipDB.formatData(objValue, objMacroMaster.FieldTypeId, objMacroMaster.FieldName);
                                    }
                                }
                                else
                                {
                                    // With no Form16 property to read, the source depends on the
                                    // tab: employee tabs read the report row, the signaturemaster
                                    // tab reads the signature, and any other tab leaves the
                                    // template unchanged.
                                    if (!string.IsNullOrEmpty(objMacroMaster.TabName))
                                    {
                                        if (objMacroMaster.TabName.ToUpper() == "EMPINFO" || objMacroMaster.TabName.ToUpper() == "USER_INFO" || objMacroMaster.TabName.ToUpper() == "DESIGMASTER" || objMacroMaster.TabName.ToUpper() == "EMPUSERLOGIN")
                                        {
                                            if (dr != null)
                                            {

                                                String key = string.Empty;
                                                // The column key is ColType when it is set and
                                                // FieldName otherwise. If the row lacks that column,
                                                // the template is left unchanged.
                                                if (!string.IsNullOrEmpty(objMacroMaster.ColType))
                                                {
                                                    key = objMacroMaster.ColType;
                                                }
                                                else
                                                {
                                                    key = objMacroMaster.FieldName;
                                                }

                                                if (dr.Table.Columns.Contains(key))
                                                {
                                                    if (PrintPCCompName == 1 && objMacroMaster.MacroName == "@@CompName")
                                                    {
                                                        TextInfo ti = new CultureInfo("en-US", false).TextInfo;
                                                        // Lowercasing first is needed because ToTitleCase
                                                        // leaves all-capital words as they are; "SAMPLE
                                                        // TRADERS" becomes "Sample Traders" only after
                                                        // ToLower.
                                                        macroTemplate.MacroValue = ti.ToTitleCase(Convert.ToString(dr[key]).ToLower());
                                                    }
                                                    else if (objMacroMaster.MacroName.ToLower() == "@@isnewregime")
                                                    {
                                                        // Only the text "1" prints YES. Any other value,
                                                        // including an empty or null column, prints NO.
                                                        macroTemplate.MacroValue =(Convert.ToString(dr[key]) == "1" ? "YES" : "NO");
                                                    }
                                                    else if (objMacroMaster.MacroName.ToLower() == "@@companytan")
                                                    {
                                                        if (EmpTANForm16 == 1)
                                                        {
                                                            // With EmpTANForm16 set to 1, the TAN comes from the
                                                            // Form16 object; otherwise it comes from the
                                                            // employee row's column.
                                                            macroTemplate.MacroValue = Convert.ToString(objForm16.Tan);
                                                        }
                                                        else
                                                        {
                                                            macroTemplate.MacroValue = Convert.ToString(dr[key]);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        macroTemplate.MacroValue = objSalarySlipDB.formatData(dr[key], objMacroMaster.FieldTypeId, key);
                                                    }
                                                }
                                            }
                                        }
                                        else if (objMacroMaster.TabName.ToLower() == "signaturemaster")
                                        {
                                            // The ?. means a missing signature yields a null
                                            // PropertyInfo, so the signature macros are then left
                                            // unchanged.
                                            PropertyInfo propertyInfo1 = objSignature?.GetType().GetProperty(objMacroMaster.FieldName);
                                            if (propertyInfo1 != null)
                                            {
                                                macroTemplate.MacroValue = objSalarySlipDB.formatData(propertyInfo1.GetValue(objSignature), objMacroMaster.FieldTypeId, objMacroMaster.FieldName);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (objMacroMaster.FieldTypeId > 0)
                        {
                            // Macros with no FieldName but a positive FieldTypeId are computed
                            // here. Any other name in this group is left unchanged.
                            if (objMacroMaster.MacroName == "@@AssessYear")
                            {
                                // The assessment year runs from the year of ToDate to the next
                                // year; a ToDate in March 2025 prints "2025 - 2026".
                                macroTemplate.MacroValue = string.Format("{0} - {1}", objForm16.ToDate.Year, (objForm16.ToDate.Year + 1));
                            }
                            else if (objMacroMaster.MacroName == "@@Tax_Payable12_13")
                            {
                                // This uses the same tax, surcharge and cess chosen above, minus
                                // D88. For example, tax 50000, D88 10000, cess 2000 and surcharge
                                // 0 give 42000.
                                macroTemplate.MacroValue = objSalarySlipDB.formatData((tax - objForm16.D88 + cess + surCharge), objMacroMaster.FieldTypeId, "");
                            }
                            else if (objMacroMaster.MacroName == "@@PrintSection10")
                            {
                                // When the flag is not 1, no value is assigned, so the template
                                // keeps whatever MacroValue it already had.
                                if (HidePrintField == 1)
                                {
                                    macroTemplate.MacroValue = "hidden";
                                }
                            }
                            else if (objMacroMaster.MacroName == "@@DedVI_AGramt123Tot")
                            {
                                // This adds the three gross amounts, so 1000, 2000 and 0 give a
                                // formatted 3000; the line after sums the three add amounts the
                                // same way.
                                macroTemplate.MacroValue = objSalarySlipDB.formatData((objForm16.DedVI_AGramt1 + objForm16.DedVI_AGramt2 + objForm16.DedVI_AGramt3), objMacroMaster.FieldTypeId, "");
                            }
                            else if (objMacroMaster.MacroName == "@@DedVI_Addamt123Tot")
                            {
                                macroTemplate.MacroValue = objSalarySlipDB.formatData((objForm16.DedVI_Addamt1 + objForm16.DedVI_Addamt2 + objForm16.DedVI_Addamt3), objMacroMaster.FieldTypeId, "");
                            }
                        }
                    }
                }
                // The caller's list is returned after its templates have been changed in place;
                // lstResult only passes it through.
                return lstResult = lstMacroTemplate;
            }
            catch (Exception ex)
            {
                // The failure is logged against the type resolved from MYNAMESPACE. The null
                // returned tells the caller that the preview could not be built.
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to get Form 16 details to Preview.", ex, t);
                return null;
            }
        }


        /// <summary>
        /// Returns the result of the last save attempted: a positive value when every row saved,
        /// and the first value at or below zero when a save failed. The loop does not run for an
        /// empty list, so the value already held in the retVal field is returned.
        /// </summary>
        public int Save12BA(List<Expenses> objExpenses, List<Expenses> expenseList, Form12BA objForm, int FromPeriod, int ToPeriod)
        {

            try
            {
                double perkValue = 0;
                double recoverdValue = 0;
                double qly1Value = 0;
                double qly2Value = 0;
                double qly3Value = 0;
                double qly4Value = 0;
                objExpenceDB = new ExpensesDB(mCompanyCode, objSpineUserIdentity);
                for (int i = 0; i < objExpenses.Count; i++)
                {
                    // Resetting retVal each pass means an exception thrown before this row's save
                    // returns 0, not the previous row's success.
                    retVal = 0;
                    perkValue = 0;
                    recoverdValue = 0;
                    // The perk value is returned and the recovered amount comes back through the
                    // ref argument, which is why recoverdValue is zeroed first.
                    perkValue = GetPerkAndRecoverdValues(objExpenses[i], expenseList, objExpenses[i].VehicleValue, objExpenses[i].amt, objExpenses[i].RecrAmtFromEmp, ref recoverdValue);
                    objForm12BA = new Form12BA();
                    // Serial numbers start at 1 and follow list order, so the third expense is
                    // saved as Srno 3.
                    objForm12BA.Srno = i + 1;
                    objForm12BA.ForYear = objForm.ForYear;
                    objForm12BA.emp_code = objForm.emp_code;
                    objForm12BA.PerkName = objExpenses[i].nar;
                    objForm12BA.PerkValue = perkValue;
                    objForm12BA.RecoveredAmt = recoverdValue;
                    // Only rows with payment type "P" and type "2" get quarterly amounts. Other
                    // rows keep the defaults of the fresh Form12BA created on each pass.
                    if (objExpenses[i].type_of_payment == "P" && objExpenses[i].type == "2")
                    {
                        GetQlyAmtValues(objExpenses[i], expenseList, objExpenses[i].VehicleValue, objExpenses[i].amt, objExpenses[i].RecrAmtFromEmp,
                                    ref qly1Value, ref qly2Value, ref qly3Value, ref qly4Value, objForm, FromPeriod, ToPeriod);
                        objForm12BA.QlyAmt1 = qly1Value;
                        objForm12BA.QlyAmt2 = qly2Value;
                        objForm12BA.QlyAmt3 = qly3Value;
                        objForm12BA.QlyAmt4 = qly4Value;
                    }

                    objForm12BADB = new Form12BADB(mCompanyCode, objSpineUserIdentity);
                    // Each row is saved as soon as it is built. Rows saved before a failure stay
                    // saved, because the loop stops without undoing them.
                    retVal = objForm12BADB.SaveForm12BA(objForm12BA);

                    if (retVal <= 0)
                    {
                        break;
                    }
                }
                return retVal;
            }
            catch (Exception)
            {
                // After an exception, the method returns whatever retVal held at that moment: 0 if
                // the current row had not been saved, or the last save result.
                return retVal;
            }

        }
    }
}
