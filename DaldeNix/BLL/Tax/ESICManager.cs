/*
 * Builds ESIC report and declaration data for payroll. Report joins two report-writer queries: one
 * for employee and ESIC code fields, one for salary days and wages over a month-year range. It
 * merges them per employee into a numbered table and keeps only paid or ESIC-flagged staff.
 * GetEmployeeList returns code and name triples for a filter. GetESICDeclarationData resolves the
 * declaration's macros per employee into name/value pairs, with HTML tables from the private
 * builders. Every database object is built from the company code that the constructor decrypts.
 * The two public data methods log failures and return null.
 */
using System.Data;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Net;
using System.Text;

using Microsoft.VisualBasic;

using SpinePayCommon.DAL;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;

using DraroTro.BLL;
using DraroTro.DAL;
using DraroTro.DAL.EmployeeInfo;
using DraroTro.BO;
using DraroTro.BO.EmployeeInfo;

using DaldeNix.DAL;

using SylaTec;
using static SylaTec.ExceptionHandler;

namespace DaldeNix.BLL.Tax
{
    /// <summary>
    /// Keeps the caller's identity and the decrypted company code; the database helpers and
    /// managers are created inside each method from these two values.
    /// </summary>
    public class ESICManager
    {
        SpineUserIdentity objSpineUserIdentity;
        /// <summary>
        /// Resolved with Type.GetType in both catch blocks to give ExceptionLog the type to report
        /// against.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.BLL.ESICManager";
        /// <summary>
        /// These three helper fields are reassigned on every call of the methods that use them, so
        /// they carry no data from one call to the next.
        /// </summary>
        EmployeeDB objEmployeeDB = null;
        MacroMasterDB objMacroMasterDB = null;
        SalarySlipDB objSalarySlipDB = null;
        /// <summary>
        /// Passed by ref to GetReportWriterData in Report, so after a call it holds whatever that
        /// call wrote; Report never clears it first.
        /// </summary>
        public string ErrorMsg = "";
        public static string MODULENAME = "ESIC Report";

        /// <summary>
        /// Plain company code that every DAL object here is built with; filled once by the
        /// constructor.
        /// </summary>
        string mCompanyCode = string.Empty;
        public ESICManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The identity carries the company code encrypted, and it is decrypted here with the
            // hash key so later DAL calls get the plain code.
            this.mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
        }

        /// <summary>
        /// FrmMnth and ToMnth are packed month-year integers. LastDate is the name of an employee
        /// column to show as the last date, not a date value. Returns null when nothing qualifies
        /// or on any exception.
        /// </summary>
        public DataTable Report(StandardFilters objStandardFilters, bool considerwklyOff, bool printOldEsic, bool onlyPaidEmp, int FrmMnth, int ToMnth,string LastDate)
        {
            try
            {
                int intFromMonth = CommonFunctions.GetMnthFromMnthYear(FrmMnth);
                int intFromYear = CommonFunctions.GetYearFromMnthYear(FrmMnth);

                CompanyManager objCompanyManager = new CompanyManager(objSpineUserIdentity);

                bool basedonmaster = objStandardFilters.BasedOnMasterActual;

                FilterAndFields objFilterAndFields = new FilterAndFields();
                objFilterAndFields.Filters = objStandardFilters;
                objFilterAndFields.Filters.BasedOnMasterActual = false;
                ExtraFilterCondition extraFilterCondition = null;
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "emp_name", TabName = "empinfo" });
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "emp_code", TabName = "empinfo" });
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "emp_t_code", TabName = "empinfo" });
                // Both branches caption their column EsicOld_NewNo, so the merge loop reads one
                // caption whichever ESIC number source was chosen.
                if (printOldEsic)
                {
                    objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "esic_no", TabName = "empinfo", FieldCaption = "EsicOld_NewNo" });

                }
                else
                {
                    objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "esic_empcode_t", TabName = "empinfo", FieldCaption = "EsicOld_NewNo" });

                }
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "EsicRemarks", TabName = "empinfo" });
                // The caller's column name is queried as a field only when given, and the loop
                // later reads it from the employee row under the same name.
                if (!string.IsNullOrWhiteSpace(LastDate)) {
                    objFilterAndFields.PageFieldList.Add(new PageField { FieldName = LastDate, TabName = "empinfo" });
                }

                // These user_info fields supply the parts of the composed insurance number
                // (prefix, company code, sub code, Geneva code) for each employee.
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "esic_prefix", TabName = "user_info" });
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "esic_compcode", TabName = "user_info" });
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "esic_subcode", TabName = "user_info" });
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "Esic_genevacode", TabName = "user_info" });
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "esic_flag", TabName = "empinfo", FieldCaption = "esic_flag" });
                EmployeeReportWriterDB objEmployeeReportWriterDB = new EmployeeReportWriterDB(mCompanyCode, objSpineUserIdentity);
                DataTable dtemp = objEmployeeReportWriterDB.GetDataForReport(objFilterAndFields);
                EntityConstantManager objEntityConstantManager = new EntityConstantManager(objSpineUserIdentity);
          
                // Remark constants are loaded once; the loop matches each employee's EsicRemarks
                // against them to pick the text written as the reason.
                List<EntityConstant> lstEntityConstant = objEntityConstantManager.GetList("EMPINFO", "ESICREMARKS");

                // Second query on a fresh field list: per-employee salary figures for the FrmMnth
                // to ToMnth range, read with the caller's original master flag.
                objFilterAndFields = new FilterAndFields();
                objStandardFilters.BasedOnMasterActual = basedonmaster;
                objFilterAndFields.Filters = objStandardFilters;
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "emp_code", TabName = "empinfo", FieldCaption = "emp_code" });
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "wkly_off", TabName = "DAYSSAL", FieldCaption = "wkly_off", ColType = "SALARY" });
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "day_paid", TabName = "DAYSSAL", FieldCaption = "day_paid", ColType = "SALARY" });
                objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "V3", TabName = "VARSAL", FieldCaption = "V3", ColType = "SALARY" });
                // Lists VARSAL as a filter-condition table for the report writer alongside the
                // selected salary fields.
                extraFilterCondition = new ExtraFilterCondition();
                extraFilterCondition.lstFilterCondTables = new List<string>();
                extraFilterCondition.lstFilterCondTables.Add("VARSAL");

                objFilterAndFields.ExtraFilterCondition = extraFilterCondition;
                // The latest and actual flags are set as opposites, so exactly one master mode is
                // in effect for the salary query.
                objFilterAndFields.ReportFilters.BaseOnMasterLatest = !objStandardFilters.BasedOnMasterActual;
                objFilterAndFields.ReportFilters.BaseOnMasterActual = objStandardFilters.BasedOnMasterActual;
                objFilterAndFields.ReportFilters.fromMnth_year = FrmMnth;
                objFilterAndFields.ReportFilters.toMnth_year = ToMnth;

                DaldeNix.DAL.ReportWriter.ReportWriterDB objReportWriterDB = new DaldeNix.DAL.ReportWriter.ReportWriterDB(mCompanyCode);
                DataTable dtsalarydata = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref ErrorMsg, false,false);
                // Output layout. Columns added without a type default to string, so DaysWages and
                // TotalWages are stored as their text form.
                DataTable dt = new DataTable();
                dt.Columns.Add("SrNo", typeof(int));
                dt.Columns.Add("emp_code");
                dt.Columns.Add("EmpName");
                dt.Columns.Add("InsurenceNo");
                dt.Columns.Add("DaysWages");
                dt.Columns.Add("TotalWages");
                dt.Columns.Add("ReasonForZeroDays");
                dt.Columns.Add("LastDate");
                dt.Columns.Add("SubCode");


                #region Body
                // If either query comes back empty the body is skipped, dt stays empty and the
                // method returns null.
                if (dtemp != null && dtemp.Rows.Count > 0 && dtsalarydata != null && dtsalarydata.Rows.Count > 0)
                {
                    // count becomes SrNo and rises only when a row is actually added, so serial
                    // numbers stay contiguous even when rows are filtered out.
                    int count = 1;
                    int emp_code = 0;
                    double day_paid = 0;
                    double wkly_off = 0;
                    double TotalWages = 0;
                    double DaysWages = 0;
                    int? prefix =0;
                    int? compcode = 0;
                    string subcode = string.Empty;
                    string InsurenceNo = string.Empty;
                    string actualInsuranceNo = string.Empty;
                    DateTime lastdate = DateTime.Now;
                    int? geneva = 0;
                   
                    // Salary rows drive the loop, so employees with no salary row never appear. A
                    // salary row whose employee has several matching salary rows yields one output
                    // row per salary row.
                    for (int i = 0; i < dtsalarydata.Rows.Count; i++)
                    {
                        InsurenceNo = string.Empty;
                        // Conversion.Val reads the leading number of the value; a code that reads
                        // as 0 is skipped outright.
                        emp_code = Convert.ToInt32(Conversion.Val(dtsalarydata.Rows[i]["emp_code"]));
                        if (emp_code != 0)
                        {
                            // The lookup returns null if this emp_code has no row in the employee
                            // data, and such an employee is skipped.
                            DataRow drTempDt = dtemp.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == emp_code).FirstOrDefault();
                            if (drTempDt == null)
                            {
                                continue;
                            }
                            // Convert.ToInt32 of a double rounds to the nearest whole number with
                            // ties to even, so a V3 of 1234.5 becomes 1234 and 1235.5 becomes
                            // 1236.
                            day_paid = Convert.ToDouble(Conversion.Val(dtsalarydata.Rows[i]["day_paid"]));
                            wkly_off = Convert.ToDouble(Conversion.Val(dtsalarydata.Rows[i]["wkly_off"]));
                            TotalWages = Convert.ToInt32(Conversion.Val(dtsalarydata.Rows[i]["V3"]));
                            /// cloumn V3 have total wagess
                            DaysWages = considerwklyOff ? (day_paid - wkly_off) : day_paid;

                           
                            // Read before the branch so the SubCode column is filled in both the
                            // old and the new number modes.
                            subcode = Convert.ToString(drTempDt["esic_subcode"]);

                            actualInsuranceNo = Convert.ToString(drTempDt["EsicOld_NewNo"]);

                            // The new-style number joins each non-empty part with " - ". Example:
                            // prefix 31, compcode 12345, subcode "001", Geneva 0 and EsicOld_NewNo
                            // "678" give "31 - 12345 - 001 - 678". These columns must hold
                            // numbers, since Convert.ToInt32 throws on non-numeric values and the
                            // catch then returns null for the whole report.
                            if (!printOldEsic)
                            {
                                prefix = Convert.ToInt32(drTempDt["esic_prefix"]);
                                compcode = Convert.ToInt32(drTempDt["esic_compcode"]);
                                subcode = Convert.ToString(drTempDt["esic_subcode"]);
                                geneva = Convert.ToInt32(drTempDt["esic_genevaCode"]);
                                // A prefix of 0 or less adds nothing, so the number then starts
                                // with the company code or a later part.
                                if (prefix > 0) {
                                    InsurenceNo = Convert.ToString(prefix);
                                }
                                // Each step either appends to what is already built or, when
                                // nothing is built yet, starts the string with its own part.
                                if (!string.IsNullOrEmpty(InsurenceNo) && compcode > 0)
                                {
                                    InsurenceNo = InsurenceNo + " - " + Convert.ToString(compcode);
                                }
                                else if (compcode > 0) {
                                    InsurenceNo = Convert.ToString(compcode);
                                }
                                if (Convert.ToString(InsurenceNo).Trim() != string.Empty && Convert.ToString(subcode).Trim()!=string.Empty)
                                {
                                    InsurenceNo = InsurenceNo + " - " + Convert.ToString(subcode);
                                }
                                else if (Convert.ToString(subcode).Trim() != string.Empty)
                                {
                                    InsurenceNo = Convert.ToString(subcode);
                                }
                                // A Geneva code of 0 is skipped, whether or not a number has been
                                // built yet.
                                if (Convert.ToString(InsurenceNo).Trim() != string.Empty && geneva != null && geneva != 0)
                                {
                                    InsurenceNo = InsurenceNo + " - " + Convert.ToString(geneva);
                                }
                                else if (Convert.ToString(geneva).Trim() != string.Empty && Convert.ToString(geneva).Trim()!="0")
                                {
                                    InsurenceNo = Convert.ToString(geneva);
                                }
                                if (Convert.ToString(InsurenceNo).Trim() != string.Empty && Convert.ToString(actualInsuranceNo).Trim() != string.Empty)
                                {
                                    InsurenceNo = InsurenceNo + " - " + Convert.ToString(actualInsuranceNo);
                                }
                                else if (Convert.ToString(actualInsuranceNo).Trim() != string.Empty)
                                {
                                    InsurenceNo = Convert.ToString(actualInsuranceNo);
                                }
                            }
                            else {
                                InsurenceNo = Convert.ToString(actualInsuranceNo);
                            }

                                DataRow drNew = dt.NewRow();
                                drNew["SrNo"] = count;
                                drNew["emp_code"] = emp_code;
                                drNew["EmpName"] = Convert.ToString(drTempDt["emp_name"]);

                                drNew["InsurenceNo"] = InsurenceNo;
                                drNew["DaysWages"] = DaysWages;
                                drNew["TotalWages"] = TotalWages;
                                string amt = lstEntityConstant.Where(a => a.ItemVal == Convert.ToString(drTempDt["EsicRemarks"])).Select(a => a.ItemVal.Split(new char[] { '-' })[0].ToString()).FirstOrDefault();
                            if (amt != null)
                            {
                                drNew["ReasonForZeroDays"] = amt;
                            }
                            else
                            {
                                drNew["ReasonForZeroDays"] = Convert.ToString(drTempDt["EsicRemarks"]);
                            }

                            drNew["SubCode"] = subcode;
                            // When a last-date column is named, the employee row must hold a date
                            // there, because Convert.ToDateTime throws otherwise and the report
                            // returns null.
                            if (!string.IsNullOrWhiteSpace(LastDate))
                            {
                                lastdate = Convert.ToDateTime(drTempDt[LastDate]);

                                // Compared in the same month-year encoding as FrmMnth, so a date
                                // at or before the report's start month is shown and a later one
                                // is left blank.
                                if (CommonFunctions.MonthYear(lastdate)<= FrmMnth)
                                {
                                    drNew["LastDate"] = CommonFunctions.FormatDate(lastdate, CommonFunctions.dd_MM_yyyy_Dash);
                                }
                                else {
                                    drNew["LastDate"] = "";
                                }
                            }
                            else
                            {
                                drNew["LastDate"] = "";
                            }
                            /// considering total wages
                            if ((TotalWages > 0) && onlyPaidEmp)
                            {
                                dt.Rows.Add(drNew);
                                count = count + 1;
                            }
                            else if (!onlyPaidEmp && Convert.ToInt16(Conversion.Val(drTempDt["esic_flag"])) == 1)
                            {
                                dt.Rows.Add(drNew);
                                count = count + 1;
                            }

                        }
                    }
                }
                #endregion
                // CopyToDataTable throws on an empty sequence, which this count check avoids.
                // Since SrNo is assigned in rising order, the sort keeps the insertion order and
                // copies the rows into a new table.
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.AsEnumerable().OrderBy(x => Convert.ToInt32(x["SrNo"])).CopyToDataTable();
                }
                return null;
            }
            catch (Exception exc)
            {
                // Failures are logged and null returned, the same value as an empty result, so
                // only the log tells the two apart.
                Type t = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch ESIC data", exc, t, ExceptionType.Error);
                return null;
            }
        }

        /// <summary>
        /// Returns one entry per employee matching the filters, with the filter's ExtraFilterCond
        /// passed through as an extra condition. A null result from the DAL gives an empty list.
        /// </summary>
        public List<PaySlipFilter> GetEmployeeList(StandardFilters objStandardFilters)
        {
            DataTable dt = null;
            objEmployeeDB = new EmployeeDB(mCompanyCode);
            List<PaySlipFilter> lstEmployee = new List<PaySlipFilter>();
            FilterAndFields objFilterAndFields = new FilterAndFields();
            objFilterAndFields.Filters = objStandardFilters;
            objFilterAndFields.ExtraFilterCondition.FilterCondition = objStandardFilters.ExtraFilterCond;
            objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "emp_code", TabName = "empinfo" });
            objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "emp_t_code", TabName = "empinfo" });
            objFilterAndFields.PageFieldList.Add(new PageField { FieldName = "emp_name", TabName = "empinfo" });
            dt = objEmployeeDB.GetList(objFilterAndFields);
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    PaySlipFilter objPaySlip = new PaySlipFilter();
                    // emp_code must be convertible to an int for every row, or Convert.ToInt32
                    // throws and no list is returned.
                    objPaySlip.EmpCode = Convert.ToInt32(dr["emp_code"]);
                    objPaySlip.EmpTCode = Convert.ToString(dr["emp_t_code"]);
                    objPaySlip.EmpName = Convert.ToString(dr["emp_name"]);
                    lstEmployee.Add(objPaySlip);
                }
            }
            return lstEmployee;
        }

        /// <summary>
        /// Each dictionary entry holds one employee's resolved macro name/value pairs. The caller's
        /// lstMacro is changed in place, because required base macros are appended to it.
        /// </summary>
        public Dictionary<List<string>, List<MacroTemplate>> GetESICDeclarationData(StandardFilters objStandardFilters, List<MacroTemplate> lstMacro)
        {
            try
            {
                DataTable dt = null;
                Dictionary<List<string>, List<MacroTemplate>> dicCommanDeclaration = new Dictionary<List<string>, List<MacroTemplate>>();
                List<string> lstAddress = new List<string>();
                NomineeInfoDB objNomineeInfoDB = new NomineeInfoDB(mCompanyCode);
                FilterAndFields objFilterAndFields = new FilterAndFields();
                objFilterAndFields.Filters = objStandardFilters;
                objEmployeeDB = new EmployeeDB(mCompanyCode);
                objSalarySlipDB = new SalarySlipDB(mCompanyCode);
                objMacroMasterDB = new MacroMasterDB(mCompanyCode);
                List<MacroMaster> lstMacroMaster = null;
                List<MacroTemplate> lstMacroTemplate = new List<MacroTemplate>();
                List<MacroMaster> lstmapMacroMaster = null;
                List<NomineeInfo> lstNomineeInfo = objNomineeInfoDB.GetList();
                #region Esic & Other field
                lstMacroMaster = objMacroMasterDB.GetMacroMaster("ESIC_Declaration", false);
                if (lstMacroMaster != null)
                {
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@emp_code"))
                    {
                        lstMacro.Add(new MacroTemplate { MacroName = "@@emp_code", MacroTabName = "empinfo" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@emp_t_code"))
                    {
                        lstMacro.Add(new MacroTemplate { MacroName = "@@emp_t_code", MacroTabName = "empinfo" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@do_birth"))
                    {
                        lstMacro.Add(new MacroTemplate { MacroName = "@@do_birth", MacroTabName = "empinfo" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@do_join"))
                    {
                        lstMacro.Add(new MacroTemplate { MacroName = "@@do_join", MacroTabName = "empinfo" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@empesic_no"))
                    {
                        lstMacro.Add(new MacroTemplate { MacroName = "@@empesic_no", MacroTabName = "empinfo" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@esic_empcode_t"))
                    {
                        lstMacro.Add(new MacroTemplate { MacroName = "@@esic_empcode_t", MacroTabName = "empinfo" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@fathername"))
                    {
                        lstMacro.Add(new MacroTemplate { MacroName = "@@fathername", MacroTabName = "empinfo" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@husbandname"))
                    {
                        lstMacro.Add(new MacroTemplate { MacroName = "@@husbandname", MacroTabName = "empinfo" });
                    }

                }
                // Keeps only master entries whose macro name appears in lstMacro, compared
                // case-insensitively.
                lstmapMacroMaster = lstMacroMaster.FindAll(x => lstMacro.Any(m => Convert.ToString(m.MacroName ?? "").ToLower() == Convert.ToString(x.MacroName ?? "").ToLower()));
                // Entries with both table and field names become queried columns. Entries with
                // neither are computed macros, built in the second loop. An entry with only one of
                // the two falls into neither list.
                var lstmapNomineeCaste = lstmapMacroMaster.Where(x => x.TabName != null && x.FieldName != null).ToList();
                var lstmapAddress = lstmapMacroMaster.Where(x => x.TabName == null && x.FieldName == null).ToList();
                bool esicField = false;
                if (lstmapNomineeCaste != null && lstmapNomineeCaste.Count > 0)
                {
                    for (int index = 0; index < lstmapNomineeCaste.Count; index++)
                    {
                        // The ESIC number column gets the caption emp_esic_no so the @@InsuranceNo
                        // branch can read it by that name. esicField records whether it was
                        // queried at all.
                        if (lstmapNomineeCaste[index].MacroName.ToLower() == "@@empesic_no")
                        {
                            esicField = true;
                            objFilterAndFields.PageFieldList.Add(new PageField { FieldCaption = "emp_esic_no", FieldName = lstmapNomineeCaste[index].FieldName, TabName = lstmapNomineeCaste[index].TabName });
                        }
                        else
                        {
                            objFilterAndFields.PageFieldList.Add(new PageField { FieldName = lstmapNomineeCaste[index].FieldName, TabName = lstmapNomineeCaste[index].TabName });
                        }
                    }
                }
                // One query returns every employee matching the filters, with all mapped columns.
                dt = objEmployeeDB.GetList(objFilterAndFields);
                #endregion
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lstAddress = new List<string>();
                        lstMacroTemplate = new List<MacroTemplate>();
                        // Esic & Macro Template Field
                        foreach (MacroMaster mstMacro in lstmapNomineeCaste)
                        {
                            string strFieldValue = string.Empty;
                            if (mstMacro.MacroName == "@@EmpName")
                            {
                                strFieldValue = Convert.ToString(dr[mstMacro.FieldName]).ToUpper();
                            }
                            else
                            {
                                strFieldValue = objSalarySlipDB.formatData(dr[mstMacro.FieldName], mstMacro.FieldTypeId, mstMacro.FieldName, false);

                            }
                            // Empty values become &nbsp; so the template cell keeps its layout.
                            lstMacroTemplate.Add(new MacroTemplate { MacroName = mstMacro.MacroName, MacroValue = string.IsNullOrEmpty(strFieldValue) ? "&nbsp;" : strFieldValue });
                        }
                        // Esic & Macro Template Table & Address
                        if (lstmapAddress != null)
                        {
                            foreach (MacroMaster mstMacro in lstmapAddress)
                            {
                                if (mstMacro.MacroName == "@@InsuranceNo")
                                {
                                    // Joins the two ESIC numbers with "/" and trims a dangling
                                    // slash at either end. "1234" and "56" give "1234/56", only
                                    // "56" gives "56", and both empty give "".
                                    string esicCombined = ((esicField) ? Convert.ToString(dr["emp_esic_no"]) : "") + "/" + Convert.ToString(dr["esic_empcode_t"]);
                                    if (esicCombined.StartsWith("/"))
                                    {
                                        esicCombined = esicCombined.Remove(0, 1);
                                    }
                                    if (esicCombined.EndsWith("/"))
                                    {
                                        esicCombined = esicCombined.Remove(esicCombined.Length - 1);
                                    }
                                    lstMacroTemplate.Add(new MacroTemplate { MacroName = mstMacro.MacroName, MacroValue = esicCombined });

                                }
                                // The date column must hold a date, since Convert.ToDateTime
                                // throws otherwise and the whole call returns null.
                                if (mstMacro.MacroName == "@@TabDOB")
                                {
                                    lstMacroTemplate.Add(new MacroTemplate { MacroName = mstMacro.MacroName, MacroValue = TableDateBlock(Convert.ToDateTime(dr["do_birth"]), mstMacro.MacroName) });
                                }

                                if (mstMacro.MacroName == "@@TabDOJ")
                                {
                                    lstMacroTemplate.Add(new MacroTemplate { MacroName = mstMacro.MacroName, MacroValue = TableDateBlock(Convert.ToDateTime(dr["do_join"]), mstMacro.MacroName) });
                                    
                                }
                                if (mstMacro.MacroName == "@@TabNominee")
                                {
                                    // The nominee table lists this employee's records of type B or
                                    // E; the family table below uses type J. emp_code is matched
                                    // after numeric conversion with Conversion.Val.
                                    lstMacroTemplate.Add(new MacroTemplate { MacroName = mstMacro.MacroName, MacroValue = TableNomineeBuild(lstNomineeInfo != null ? lstNomineeInfo.Where(x => x.objEmployee.emp_code == Conversion.Val(dr["emp_code"]) && (x.NomineeType == "B" || x.NomineeType == "E")).ToList() : null) });
                                }
                                if (mstMacro.MacroName == "@@TabFamily")
                                {
                                    lstMacroTemplate.Add(new MacroTemplate { MacroName = mstMacro.MacroName, MacroValue = TableFamilyBuild(lstNomineeInfo != null ? lstNomineeInfo.Where(x => x.objEmployee.emp_code == Conversion.Val(dr["emp_code"]) && x.NomineeType == "J").ToList() : null) });
                                }
                                if (mstMacro.MacroName == "@@FatherHusband")
                                {

                                    string fathernhusb = string.Empty;
                                    // A marital status of exactly "M" selects the husband's name,
                                    // and any other value selects the father's name.
                                    if(Convert.ToString(dr["marital_status"]) == "M")
                                    {
                                        fathernhusb = Convert.ToString(dr["Husband_name"]);
                                    }
                                    else
                                    {
                                        fathernhusb = Convert.ToString(dr["father_name"]);
                                    }
                                    lstMacroTemplate.Add(new MacroTemplate { MacroName = mstMacro.MacroName, MacroValue = fathernhusb });
                                }
                            }
                        }
                        // Each row gets its own lstAddress and lstMacroTemplate instances, so
                        // every row is added under a distinct key.
                        dicCommanDeclaration.Add(lstAddress, lstMacroTemplate);
                    }
                }
                return dicCommanDeclaration;
            }
            catch (Exception exc)
            {
                // Any failure discards all rows built so far and returns null after logging.
                Type t = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("can not fetch ESIC Declaration Detail.", exc, t, ExceptionType.Error);
                return null;
            }
        }
        /// <summary>
        /// Builds the three-column nominee table with HTML-encoded name, relationship and address.
        /// A null or empty list yields one blank row so the printed form keeps a fillable line.
        /// </summary>
        private string TableNomineeBuild(List<NomineeInfo> lstNomineeInfo)
        {
            StringBuilder sbNom = new StringBuilder();
            sbNom.Append("<table class='table table-bordered detail-r-table' cellpadding='0' cellspacing='0'>");
            sbNom.Append("<th class='text-center'>Name</th>");
            sbNom.Append("<th class='text-center'>Relationship</th>");
            sbNom.Append("<th class='text-center'>Address</th>");
            if (lstNomineeInfo != null && lstNomineeInfo.Count > 0)
            {
                foreach (NomineeInfo ninfo in lstNomineeInfo)
                {
                    sbNom.Append("<tr>");
                    sbNom.Append("<td class='text-center'>");
                    sbNom.Append(WebUtility.HtmlEncode(ninfo.NomineeName));
                    sbNom.Append("</td>");
                    sbNom.Append("<td class='text-center'>");
                    sbNom.Append(WebUtility.HtmlEncode(ninfo.NomineeRel));
                    sbNom.Append("</td>");
                    sbNom.Append("<td class='text-center'>");
                    sbNom.Append(WebUtility.HtmlEncode(ninfo.NomineeAddress));
                    sbNom.Append("</td>");
                    sbNom.Append("</tr>");
                }
            }
            else
            {
                sbNom.Append("<tr>");
                sbNom.Append("<td class='text-center'>&nbsp;</td>");
                sbNom.Append("<td class='text-center'>&nbsp;</td>");
                sbNom.Append("<td class='text-center'>&nbsp;</td>");
                sbNom.Append("</tr>");
            }
            sbNom.Append("</table>");
            return sbNom.ToString();
        }
        /// <summary>
        /// Builds the eight-column family table with a running serial number from 1. The address is
        /// shown only when NomineeStayingWith is not "Y", and income and disability cells are left
        /// empty. A null or empty list yields three blank rows.
        /// </summary>
        private string TableFamilyBuild(List<NomineeInfo> lstNomineeInfo)
        {
            StringBuilder sbFam = new StringBuilder();
            sbFam.Append("<table class='table table-bordered family-table' cellpadding='0' cellspacing='0'>");
            sbFam.Append("<th class='text-center'>SI.No.</th>");
            sbFam.Append("<th class='text-center'>Name</th>");
            sbFam.Append("<th class='text-center'>Date of Birth/Age as on date of filling form</th>");
            sbFam.Append("<th class='text-center'>Relationship with the Employee</th>");
            sbFam.Append("<th class='text-center'>Whether residing with him/her.</th>");
            sbFam.Append("<th class='text-center'>If 'No' state Place of Residence</th>");
            sbFam.Append("<th class='text-center'>Monthly Income</th>");
            sbFam.Append("<th class='text-center'>Disability Yes or No.</th>");
            int srno = 1;
            if (lstNomineeInfo != null && lstNomineeInfo.Count > 0)
            {
                foreach (NomineeInfo ninfo in lstNomineeInfo)
                {
                    sbFam.Append("<tr>");
                    sbFam.Append("<td class='text-center'>");
                    sbFam.Append(srno);
                    sbFam.Append("</td>");
                    sbFam.Append("<td class='text-center'>");
                    sbFam.Append(WebUtility.HtmlEncode(ninfo.NomineeName));
                    sbFam.Append("</td>");
                    sbFam.Append("<td class='text-center'>");
                    // The birth date is formatted with format code 0 of
                    // CommonFunctions.FormatDate.
                    sbFam.Append(CommonFunctions.FormatDate(Convert.ToDateTime(ninfo.NomineeBirthDate),0));
                    sbFam.Append("</td>");
                    sbFam.Append("<td class='text-center'>");
                    sbFam.Append(WebUtility.HtmlEncode(ninfo.NomineeRel));
                    sbFam.Append("</td>");
                    sbFam.Append("<td class='text-center'>");
                    sbFam.Append((ninfo.NomineeStayingWith == "Y") ? "Yes" : "No");
                    sbFam.Append("</td>");
                    sbFam.Append("<td class='text-center'>");
                    sbFam.Append((ninfo.NomineeStayingWith != "Y") ? WebUtility.HtmlEncode(ninfo.NomineeAddress) : "");
                    sbFam.Append("</td>");
                    sbFam.Append("<td class='text-center'>");
                    sbFam.Append("");
                    sbFam.Append("</td>");
                    sbFam.Append("<td class='text-center'>");
                    sbFam.Append("");
                    sbFam.Append("</td>");
                    sbFam.Append("</tr>");
                    srno++;
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    sbFam.Append("<tr>");
                    sbFam.Append("<td class='text-center'>&nbsp;</td>");
                    sbFam.Append("<td class='text-center'>&nbsp;</td>");
                    sbFam.Append("<td class='text-center'>&nbsp;</td>");
                    sbFam.Append("<td class='text-center'>&nbsp;</td>");
                    sbFam.Append("<td class='text-center'>&nbsp;</td>");
                    sbFam.Append("<td class='text-center'>&nbsp;</td>");
                    sbFam.Append("<td class='text-center'>&nbsp;</td>");
                    sbFam.Append("<td class='text-center'>&nbsp;</td>");
                    sbFam.Append("</tr>");
                }
            }
            sbFam.Append("</table>");
            return sbFam.ToString();
        }
        private string TableDateBlock(DateTime do_birth, string MacroName)
        {
            StringBuilder sbTbl = new StringBuilder();
            if(MacroName == "@@TabDOB")
            {
                sbTbl.Append("<table class='day-month'>");
            }
            else if (MacroName == "@@TabDOJ")
            {
                sbTbl.Append( "<table class='table table-bordered appointment-second' cellpadding='0' cellspacing='0'>");
            }
            sbTbl.Append("<tr>");
            sbTbl.Append("<th>Day</th>");
            sbTbl.Append("<th>Month</th>");
            sbTbl.Append("<th>Year</th>");
            sbTbl.Append("</tr>");
            sbTbl.Append("<tr>");
            sbTbl.Append("<td>");
            sbTbl.Append(do_birth.Day);
            sbTbl.Append("</td>");
            sbTbl.Append("<td>");
            sbTbl.Append(CommonFunctions.GetMonthID(do_birth.Month));
            sbTbl.Append("</td>");
            sbTbl.Append("<td>");
            sbTbl.Append(do_birth.Year);
            sbTbl.Append("</td>");
            sbTbl.Append("</tr>");
            if(MacroName == "@@TabDOB")
            {
                sbTbl.Append("<tr>");
                sbTbl.Append("<td>&nbsp;</td>");
                sbTbl.Append("<td>&nbsp;</td>");
                sbTbl.Append("<td>&nbsp;</td>");
                sbTbl.Append("</tr>");
            }
            sbTbl.Append("</table>");
            return sbTbl.ToString();
        }
    }
}
