/*
 * Builds the macro name and value pairs that fill a Form A1 template for one company, one month
 * and, optionally, one state, and returns them as a list of MacroTemplate. The constructor
 * decrypts the caller's company code once, and every database object opened in GetFormA1Data uses
 * that plain value. GetFormA1Data first matches the template's macros against the stored FormA1
 * macro master and copies company details into the user_info macros. It then runs four
 * report-writer queries: two return an employee count with the EccCode and ErcCode amounts, split
 * at an LwfSal value of 3000, and two count employees flagged IsLwfManager or IsSupervisor. Those
 * results are laid out in a DataTable, summed into a totals row and rendered as an HTML table for
 * @@A1TableCal, along with a formatted month macro and fixed EEC/ERC pairs chosen by comparing the
 * month with a cut-off date. Any exception is logged and the method returns null instead of a
 * list.
 */
using SylaTec;
using SpineDBHelper;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.DAL;
using DaldeNix.DAL;
using DaldeNix.DAL.ReportWriter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic;

namespace DaldeNix.BLL.Tax
{
    /// <summary>
    /// Holds no state beyond the identity and the decrypted company code set in the constructor,
    /// and GetFormA1Data changes neither, so one instance can serve repeated calls for the same
    /// company.
    /// </summary>
    public class FormA1Manager
    {
        /// <summary>
        /// Resolved with Type.GetType in the catch block to tag the exception log entry.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.Tax.PFManager";
        private SpineUserIdentity objSpineUserIdentity = null;
        public static string MODULENAME = "Form A1";
        private string mCompanyCode = string.Empty;

        public FormA1Manager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // Decrypts the identity's company code with the key from GlobalFunctions.getHashKey;
            // the result is what each DB class in this method is constructed with.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
        }

        /// <summary>
        /// CompId and state_Id become bound query parameters, and state_Id filters only when it is
        /// above 0. mnth_year is both the report period and the source of the form date. DispAmtIn
        /// decides which row is labelled June or Dec. EccCode, ErcCode and LwfSal are spliced into
        /// the report mapping and filter text. Panel is a percentage applied to EEC plus ERC.
        /// lstMacroTemp lists the macros present in the template.
        /// </summary>
        public List<MacroTemplate> GetFormA1Data(int CompId, int state_Id, int mnth_year, int DispAmtIn, string EccCode, string ErcCode, string LwfSal, double Panel, List<MacroTemplate> lstMacroTemp)
        {
            EmployeeDB objEmployeeDB = null;
            MacroMasterDB objMacroMasterDB = null;
            ReportWriterDB objReportWriter = null;
            Employee objEmployee = null;
            StringBuilder filterString = null;
            List<MacroMaster> lstMacroMaster = null;
            List<MacroMaster> lstEmpMacro = null;
            List<MacroMaster> lstCompMacro = null;
            List<MacroMaster> lstMisMacro = null;
            List<MacroTemplate> lstReplaceTo = new List<MacroTemplate>();
            Dictionary<string, string> dicMapping = null;
            FilterAndFields objFilterAndFields = null;
            List<PageField> lstPageField = null;
            string lstMacroValue = string.Empty;
            string lstMacroValue1 = string.Empty;
            double totEECAmt = 0;
            double totERCAmt = 0;
            double totEECAmt1 = 0;
            double totERCAmt1 = 0;
            int toYear = 0;
            int toDay = 0;
            int toMonth = 0;
            DateTime toDate = DateTime.Now;
            string monthYear = string.Empty;
            // Working table with one text column (Month) and five numeric ones. The index-based
            // writes below rely on this column order: 1 NoOfEmp, 2 EEC, 3 ERC, 4 Panel Int, 5
            // Total.
            DataTable dt = new DataTable();
            // Cut-off compared with toDate at the end to choose which set of fixed EEC/ERC amounts
            // is emitted.
            DateTime date24 = new DateTime(2024, 6, 1);
            dt.Columns.Add("Month", typeof(string));
            dt.Columns.Add("NoOfEmp", typeof(double));
            dt.Columns.Add("EEC", typeof(double));
            dt.Columns.Add("ERC", typeof(double));
            dt.Columns.Add("Panel Int", typeof(double));
            dt.Columns.Add("Total", typeof(double));
            try
            {
                objEmployeeDB = new EmployeeDB(mCompanyCode);
                objMacroMasterDB = new MacroMasterDB(mCompanyCode);
                objReportWriter = null;
                objEmployee = new DraroTro.BO.Employee();
                filterString = new StringBuilder();
                lstMacroMaster = objMacroMasterDB.GetMacroMaster("FormA1", false);
                lstEmpMacro = null;
                lstCompMacro = null;
                lstMisMacro = null;
                dicMapping = null;
                objFilterAndFields = null;
                objReportWriter = new DaldeNix.DAL.ReportWriter.ReportWriterDB(mCompanyCode);
                lstPageField = null;
                // Rounded to two decimal places before it feeds the Panel Int calculation.
                Panel = CommonFunctions.RoundOff(Panel, 2);
                lstMacroValue = string.Empty;
                lstMacroValue1 = string.Empty;
                totEECAmt = 0;
                totERCAmt = 0;
                totEECAmt1 = 0;
                totERCAmt1 = 0;
                toYear = CommonFunctions.GetYearFromMnthYear(mnth_year);
                toDay = CommonFunctions.ReturnMonthDay(mnth_year);
                toMonth = CommonFunctions.GetMnthFromMnthYear(mnth_year);
                // Year, month and day each come from the packed mnth_year value. If they don't
                // form a valid date, the DateTime constructor throws, the catch block runs and the
                // method returns null.
                toDate = new DateTime(toYear, toMonth, toDay);
                // This text becomes the value of the month macro near the end.
                monthYear = CommonFunctions.FormatDate(toDate, "dd MMMM yyyy");
                if (lstMacroTemp != null)
                {
                    SalarySlipDB objSalSlipDB = new SalarySlipDB(mCompanyCode);
                    
                    // Keeps the master macros whose name equals some template macro name, ignoring
                    // case. A null name on either side compares as an empty string.
                    lstEmpMacro = lstMacroMaster.FindAll(x => lstMacroTemp.Any(m => Convert.ToString(m.MacroName ?? "").ToLower() == Convert.ToString(x.MacroName ?? "").ToLower()));
                    // Company macros are those whose TabName is exactly user_info, case-sensitive.
                    // Their FieldName selects a Company property below.
                    lstCompMacro = lstEmpMacro.Where(x => x.TabName != null && x.TabName == "user_info").ToList();
                    // Misc macros have no table or field binding. They are used later only to find
                    // the stored spelling of the table and month macros.
                    lstMisMacro = lstEmpMacro.Where(x => x.TabName == null || x.FieldName == null).ToList();
                    CompanyDB objCompanyDB = new CompanyDB(mCompanyCode,objSpineUserIdentity);
                    Company objCompany = objCompanyDB.GetItem(CompId);
                    if (lstCompMacro != null)
                    {
                        string compFieldName = string.Empty;
                        foreach (var item in lstCompMacro)
                        {
                            compFieldName = item.FieldName;
                            // A FieldName not listed here adds no replacement. The city macro is
                            // handled after the loop because it joins two properties.
                            switch (compFieldName)
                            {
                                case "com_name":
                                    lstReplaceTo.Add(new MacroTemplate { MacroName = item.MacroName, MacroValue = objCompany.com_name });
                                    break;
                                case "add1":
                                    lstReplaceTo.Add(new MacroTemplate { MacroName = item.MacroName, MacroValue = objCompany.add1 });
                                    break;
                                case "add2":
                                    lstReplaceTo.Add(new MacroTemplate { MacroName = item.MacroName, MacroValue = objCompany.add2 });
                                    break;
                                case "add3":
                                    lstReplaceTo.Add(new MacroTemplate { MacroName = item.MacroName, MacroValue = objCompany.add3 });
                                    break;
                                case "Authorised":
                                    lstReplaceTo.Add(new MacroTemplate { MacroName = item.MacroName, MacroValue = objCompany.Authorised });
                                    break;
                                case "EstaClass":
                                    lstReplaceTo.Add(new MacroTemplate { MacroName = item.MacroName, MacroValue = objCompany.EstaClass });
                                    break;
                                case "EHSNo":
                                    lstReplaceTo.Add(new MacroTemplate { MacroName = item.MacroName, MacroValue = objCompany.EHSNo });
                                    break;
                                case "phone":
                                    lstReplaceTo.Add(new MacroTemplate { MacroName = item.MacroName, MacroValue = objCompany.phone });
                                    break;
                            }
                        }
                        
                        lstMacroValue = lstCompMacro.Where(x => x.FieldName.ToLower() == "city").Select(y => y.MacroName).FirstOrDefault();
                        if (!string.IsNullOrEmpty(lstMacroValue))
                        {
                            string cityPinCode = string.Empty;
                            // Joins with " - " only when both parts are present; for example, city
                            // Alpha and pin 100 give "Alpha - 100". If either part is empty the
                            // two are simply concatenated, so a missing pin leaves just the city.
                            if (!(string.IsNullOrEmpty(objCompany.city) || string.IsNullOrEmpty(objCompany.pin_code)))
                            {
                                cityPinCode = objCompany.city + " - " + objCompany.pin_code;
                            }
                            else
                            {
                                cityPinCode = objCompany.city + objCompany.pin_code;
                            }
                            lstReplaceTo.Add(new MacroTemplate { MacroName = lstMacroValue, MacroValue = cityPinCode });
                        }
                    }
                    //End Company Summary
                    //Start Misc
                    dicMapping = new Dictionary<string, string>();
                    // The copy loops later put result column j into dt column j+1. The column
                    // order the report writer returns for this count, EccCode and ErcCode mapping
                    // therefore decides what lands in NoOfEmp, EEC and ERC.
                    dicMapping.Add("CNT^emp_code", "empinfo.CNT");
                    dicMapping.Add(EccCode, "DEDSAL.S");
                    dicMapping.Add(ErcCode, "VARSAL.S");

                    lstPageField = objReportWriter.GetPageFieldLstFrmDictionary(dicMapping);
                    
                    // First salary filter: LwfSal at or below 3000 and a nonzero EccCode, limited
                    // to the company and, when state_Id > 0, the state. CompId is added to
                    // fieldParameters before State_ID, matching the order of the ? markers.
                    filterString.Clear();
                    filterString.Append(" And ");
                    filterString.Append(LwfSal);
                    filterString.Append(" <=3000 And ");
                    filterString.Append(EccCode);
                    filterString.Append(" <>0 ");
                    filterString.Append(" AND User_Info.CompId =? ");
                    if (state_Id > 0)
                    {
                        filterString.Append(" AND empbranch.State_ID =? ");
                    }
                    // Covers a single month, since from and to are the same mnth_year, and
                    // excludes supplementary runs.
                    objFilterAndFields = new FilterAndFields();
                    objFilterAndFields.ReportFilters.fromMnth_year = mnth_year;
                    objFilterAndFields.ReportFilters.toMnth_year = mnth_year;
                    objFilterAndFields.ReportFilters.Supplementary = false;
                    objFilterAndFields.ExtraFilterCondition.fieldParameters = new Dictionary<string, object>();
                    objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("CompId", CompId);
                    if (state_Id > 0)
                    {
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("State_ID", state_Id);
                    }
                    objFilterAndFields.ExtraFilterCondition.lstFilterCondTables = new List<string>();
                    objFilterAndFields.ExtraFilterCondition.lstFilterCondTables.Add("EMPBRANCH");
                    objFilterAndFields.ExtraFilterCondition.lstFilterCondTables.Add("USER_INFO");
                    objFilterAndFields.ExtraFilterCondition.FilterCondition = filterString.ToString();
                    objFilterAndFields.PageFieldList = lstPageField;

                    DataTable odtReportData = objReportWriter.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref lstMacroValue1, false, false);

                    // The second query reuses objFilterAndFields from the first, so the month,
                    // parameters and table list carry over. Only the filter text, now LwfSal above
                    // 3000, and the page fields are replaced.
                    filterString.Clear();
                    filterString.Append(" And ");
                    filterString.Append(LwfSal);
                    filterString.Append(" >3000  And ");
                    filterString.Append(EccCode);
                    filterString.Append(" <>0 ");
                    filterString.Append(" AND User_Info.CompId =? ");
                    if (state_Id > 0)
                    {
                        filterString.Append(" AND empbranch.State_ID =? ");
                    }
                    objFilterAndFields.ExtraFilterCondition.FilterCondition = filterString.ToString();
                    lstPageField = objReportWriter.GetPageFieldLstFrmDictionary(dicMapping);
                    objFilterAndFields.PageFieldList = lstPageField;
                    DataTable odtReportData1 = objReportWriter.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref lstMacroValue1, false, false);
                    //Start Exemption 
                    objFilterAndFields = new FilterAndFields();
                    // A fresh filter object for a head count only: the single CNT column and no
                    // salary condition.
                    dicMapping = new Dictionary<string, string>();
                    dicMapping.Add("CNT^emp_code", "empinfo.CNT");

                    lstPageField = objReportWriter.GetPageFieldLstFrmDictionary(dicMapping);
                    objFilterAndFields.PageFieldList = lstPageField;

                    objFilterAndFields.ReportFilters.fromMnth_year = mnth_year;
                    objFilterAndFields.ReportFilters.toMnth_year = mnth_year;
                    objFilterAndFields.ReportFilters.Supplementary = false;
                    objFilterAndFields.ReportFilters.BaseOnMasterLatest = true;
                    objFilterAndFields.ExtraFilterCondition.lstFilterCondTables = new List<string>();
                    objFilterAndFields.ExtraFilterCondition.lstFilterCondTables = new List<string>();
                    objFilterAndFields.ExtraFilterCondition.lstFilterCondTables.Add("EMPBRANCH");
                    objFilterAndFields.ExtraFilterCondition.lstFilterCondTables.Add("USER_INFO");
                    objFilterAndFields.ExtraFilterCondition.fieldParameters = new Dictionary<string, object>();
                    objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("CompId", CompId);
                    if (state_Id > 0)
                    {
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("State_ID", state_Id);
                    }
                    // Counts employees with IsLwfManager='Y' in the company. The same state_Id > 0
                    // test used for the parameter keeps the State_ID marker in step with its
                    // value.
                    objFilterAndFields.ExtraFilterCondition.FilterCondition = " AND IsLwfManager='Y' AND User_Info.CompId =? " + (state_Id > 0 ? " AND empbranch.State_ID =? " : "");
                    DataTable odtExempt = objReportWriter.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref lstMacroValue1, false, false);
                    // Reads the count from the first cell; Conversion.Val turns non-numeric text
                    // into 0. A result with no rows has no Rows[0], so the code throws and the
                    // method returns null through the catch block.
                    double totLwfManager = Convert.ToDouble(Conversion.Val(odtExempt.Rows[0][0].ToString()));
                    ////Start Supervisor 
                    objFilterAndFields = new FilterAndFields();
                    // Same shape as the query above, counting employees with IsSupervisor='Y'
                    // instead.
                    dicMapping = new Dictionary<string, string>();
                    dicMapping.Add("CNT^emp_code", "empinfo.CNT");

                    lstPageField = objReportWriter.GetPageFieldLstFrmDictionary(dicMapping);
                    objFilterAndFields.PageFieldList = lstPageField;

                    objFilterAndFields.ReportFilters.fromMnth_year = mnth_year;
                    objFilterAndFields.ReportFilters.toMnth_year = mnth_year;
                    objFilterAndFields.ReportFilters.Supplementary = false;
                    objFilterAndFields.ReportFilters.BaseOnMasterLatest = true;
                    objFilterAndFields.ExtraFilterCondition.lstFilterCondTables = new List<string>();
                    objFilterAndFields.ExtraFilterCondition.lstFilterCondTables.Add("EMPBRANCH");
                    objFilterAndFields.ExtraFilterCondition.lstFilterCondTables.Add("USER_INFO");
                    objFilterAndFields.ExtraFilterCondition.fieldParameters = new Dictionary<string, object>();
                    objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("CompId", CompId);
                    if (state_Id > 0)
                    {
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("State_ID", state_Id);
                    }
                    objFilterAndFields.ExtraFilterCondition.FilterCondition = " AND IsSupervisor='Y' AND User_Info.CompId =? " + (state_Id > 0 ? " AND empbranch.State_ID =? " : "");
                    DataTable odtSuperv = objReportWriter.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref lstMacroValue1, false, false);
                    double totSupervisor = Convert.ToDouble(Conversion.Val(odtSuperv.Rows[0][0].ToString()));
                    // filterString switches from SQL filter text to HTML output. It must be
                    // cleared first because it still holds the second query's filter.
                    filterString.Clear();
                    //Start Skeleton
                    filterString.Append("<table border='1' width='100%' style='border-color:#ddd;'>");
                    // Header row with five column titles after a blank cell. The two rows that
                    // follow show only the LwfManager and Supervisor head counts, with NIL in
                    // every amount column.
                    filterString.Append("<tr>");
                    filterString.Append("<td>&nbsp;</td>");
                    filterString.Append("<td>No. of	employees</td>");
                    filterString.Append("<td>E.E.C	Rs.</td>");
                    filterString.Append("<td>E.R.C	Rs.</td>");
                    filterString.Append("<td>Penal	Interest Rs.</td>");
                    filterString.Append("<td>Total Rs.</td>");
                    filterString.Append("</tr>");
                    filterString.Append("<tr>");
                    filterString.Append("<td>&nbsp;</td>");
                    // Counts use two decimals, so 4 shows as 4.00.
                    filterString.Append("<td><span class='pull-right'>" + Convert.ToString(string.Format("{0:0.00}", totLwfManager)) + "</span></td>");
                    filterString.Append("<td>NIL</td>");
                    filterString.Append("<td>NIL</td>");
                    filterString.Append("<td>NIL</td>");
                    filterString.Append("<td>NIL</td>");
                    filterString.Append("</tr>");
                    filterString.Append("<tr>");
                    filterString.Append("<td>&nbsp;</td>");
                    filterString.Append("<td><span class='pull-right'>" + Convert.ToString(string.Format("{0:0.00}", totSupervisor)) + "</span></td>");
                    filterString.Append("<td>NIL</td>");
                    filterString.Append("<td>NIL</td>");
                    filterString.Append(" <td>NIL</td>");
                    filterString.Append("<td>NIL</td>");
                    filterString.Append("</tr>");
                    //End Skeleton
                    //Start First Table
                    if (odtReportData != null && odtReportData.Rows.Count > 0)
                    {
                        // Row for employees at or below the threshold. drSkeleton receives the
                        // data, drSkeleton1 stays blank, and both get a month label below.
                        double totEmp = 0;
                        DataRow drSkeleton1 = dt.NewRow();
                        DataRow drSkeleton = dt.NewRow();
                        // Starts at 1 because dt column 0 holds the Month label.
                        int drSkeleton1EmpCnt = 1;

                        for (int i = 0; i < odtReportData.Rows.Count; i++)
                        {
                            for (int j = 0; j < odtReportData.Columns.Count; j++)
                            {
                                drSkeleton[drSkeleton1EmpCnt] = odtReportData.Rows[i][j];
                                drSkeleton1EmpCnt++;
                                // Runs once the third result column has been copied to index 3
                                // (ERC), so both amounts are available.
                                if (j == 2)
                                {

                                    // totEmp holds EEC plus ERC, not a head count. For example,
                                    // EEC 600, ERC 1800 and Panel 2 give totEmp 2400, Panel Int
                                    // 2400 × 2 / 100 = 48, and Total 48 + 600 + 1800 = 2448.
                                    totEmp = (Conversion.Val(Convert.ToString(drSkeleton[2])) + Conversion.Val(Convert.ToString(drSkeleton[3])));
                                    totEECAmt = totEmp * Conversion.Val(Panel) / 100;
                                    totERCAmt = totEECAmt + Conversion.Val(Convert.ToString(drSkeleton[2])) + Conversion.Val(Convert.ToString(drSkeleton[3]));
                                }
                            }
                            // Written after the column loop. With three result columns the copy
                            // fills only indices 1 to 3, so these writes don't overwrite copied
                            // data.
                            drSkeleton[4] = totEECAmt;
                            drSkeleton[5] = totERCAmt;
                        }
                        // When DispAmtIn is 0, the filled row is labelled June and goes first. Any
                        // other value labels it Dec and puts the blank row first as June. Either
                        // way exactly two rows are added.
                        if (DispAmtIn == 0)
                        {
                            drSkeleton[0] = "June";
                            drSkeleton1[0] = "Dec";
                            // drSkeleton is added through ItemArray, which creates a new row
                            // holding its values. drSkeleton1 came from dt.NewRow and was never
                            // added before, so it can be added directly.
                            dt.Rows.Add(drSkeleton.ItemArray);
                            dt.Rows.Add(drSkeleton1);
                        }
                        else
                        {
                            drSkeleton1[0] = "June";
                            drSkeleton[0] = "Dec";
                            dt.Rows.Add(drSkeleton1);
                            dt.Rows.Add(drSkeleton.ItemArray);
                        }
                    }
                    else
                    {
                        // With no data, two blank rows labelled June and Dec are added. Reusing
                        // one detached row works because each Add(ItemArray) copies its current
                        // values before the label changes.
                        DataRow drSkeleton = dt.NewRow();
                        drSkeleton[0] = "June";
                        dt.Rows.Add(drSkeleton.ItemArray);
                        drSkeleton[0] = "Dec";
                        dt.Rows.Add(drSkeleton.ItemArray);
                    }
                    ////End First Table
                    ////Start Second Table
                    if (odtReportData1 != null && odtReportData1.Rows.Count > 0)
                    {
                        // Same layout for employees above the threshold, adding two more rows, so
                        // dt holds four before the totals.
                        double totEmp1 = 0;
                        DataRow drSkeleton1 = dt.NewRow();
                        DataRow drSkeleton = dt.NewRow();
                        int drSkeleton1EmpCnt = 1;
                        for (int i = 0; i < odtReportData1.Rows.Count; i++)
                        {
                            for (int j = 0; j < odtReportData1.Columns.Count; j++)
                            {
                                drSkeleton[drSkeleton1EmpCnt] = odtReportData1.Rows[i][j];
                                drSkeleton1EmpCnt++;
                                if (j == 2)
                                {
                                    totEmp1 = (Conversion.Val(Convert.ToString(drSkeleton[2])) + Conversion.Val(Convert.ToString(drSkeleton[3])));
                                    totEECAmt = totEmp1 * Conversion.Val(Panel) / 100;
                                    totERCAmt = totEECAmt + Conversion.Val(Convert.ToString(drSkeleton[2])) + Conversion.Val(Convert.ToString(drSkeleton[3]));
                                }
                            }
                            drSkeleton[4] = totEECAmt;
                            drSkeleton[5] = totERCAmt;
                        }
                        if (DispAmtIn == 0)
                        {
                            drSkeleton[0] = "June";
                            drSkeleton1[0] = "Dec";
                            dt.Rows.Add(drSkeleton.ItemArray);
                            dt.Rows.Add(drSkeleton1);
                        }
                        else
                        {
                            drSkeleton1[0] = "June";
                            drSkeleton[0] = "Dec";
                            dt.Rows.Add(drSkeleton1);
                            dt.Rows.Add(drSkeleton.ItemArray);
                        }
                    }
                    else
                    {
                        DataRow drSkeleton = dt.NewRow();
                        drSkeleton[0] = "June";
                        dt.Rows.Add(drSkeleton.ItemArray);
                        drSkeleton[0] = "Dec";
                        dt.Rows.Add(drSkeleton.ItemArray);
                    }
                    //End Second Table
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Totals row: each numeric column is summed over its non-null cells with
                        // DataTable.Compute, and Month stays empty.
                        double totValue = 0;
                        DataRow drtotal = dt.NewRow();
                        for (int j = 1; j < dt.Columns.Count; j++)
                        {
                            if (j == 1)
                            {
                                // The NoOfEmp total also adds the LwfManager and Supervisor head
                                // counts; for example, 10 employees in the four rows plus 3 and 2
                                // gives 15.
                                totValue = Conversion.Val(dt.Compute("Sum([" + dt.Columns[j].ColumnName + "])", '[' + dt.Columns[j].ColumnName + "] IS NOT Null").ToString());
                                drtotal[j] = totValue + Conversion.Val(totLwfManager) + Conversion.Val(totSupervisor);
                            }
                            else
                            {
                                // Compute returns DBNull when every cell is null. That becomes
                                // empty text, which Val turns into 0.
                                drtotal[j] = Convert.ToDouble("" + Conversion.Val(dt.Compute("Sum([" + dt.Columns[j].ColumnName + "])", '[' + dt.Columns[j].ColumnName + "] IS NOT Null").ToString()));
                            }
                        }
                        dt.Rows.Add(drtotal.ItemArray);
                    }
                }
                else
                {
                    // Without a template list none of the queries run, and dt gets one blank row.
                    dt.Rows.Add(dt.NewRow());
                }

                if (dt != null && dt.Rows.Count > 0)
                {
                    double valTotal = 0;
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        filterString.Append("<tr>");
                        for (int j = 0; j < dt.Columns.Count; j++)
                        {
                            // Blank cells are DBNull, which Convert.ToString makes empty and Val
                            // turns into 0, so they render as 0.00.
                            valTotal = Conversion.Val(Convert.ToString(dt.Rows[i][j]));
                            filterString.Append(j == 0 ? "<td>" : "<td><span class='pull-right'>");
                            // Column 0 prints the label as stored, which is empty on the totals
                            // row. Numeric columns use two decimals.
                            filterString.Append(j == 0 ? dt.Rows[i][j] : Convert.ToString(string.Format("{0:0.00}", valTotal)));
                            filterString.Append("</span></td>");
                        }
                        filterString.Append("</tr>");
                    }
                }
                filterString.Append("</table>");
                // If the misc list holds this macro, its stored spelling becomes the key, so the
                // replacement matches the template's name. Otherwise the fixed @@A1TableCal key is
                // used.
                if (!lstMisMacro.Any(x => x.MacroName == "@@A1TableCal"))
                {
                    lstReplaceTo.Add(new MacroTemplate { MacroName = "@@A1TableCal", MacroValue = filterString.ToString() });
                }
                else
                {
                    lstMacroValue = lstMisMacro.Where(x => x.MacroName.ToLower() == "@@a1tablecal").Select(x => x.MacroName).FirstOrDefault().ToString();
                    lstReplaceTo.Add(new MacroTemplate { MacroName = lstMacroValue, MacroValue = filterString.ToString() });
                }
                // The Any check looks for the exact name @MonthYear. When it finds one, the stored
                // name matching @@monthyear, ignoring case, becomes the key; otherwise the literal
                // @@MonthYear is used. The value is monthYear either way.
                if (!lstMisMacro.Any(x => x.MacroName == "@MonthYear"))
                {
                    lstReplaceTo.Add(new MacroTemplate { MacroName = "@@MonthYear", MacroValue = monthYear });
                }
                else
                {
                    lstMacroValue = lstMisMacro.Where(x => x.MacroName.ToLower() == "@@monthyear").Select(x => x.MacroName).FirstOrDefault().ToString();
                    lstReplaceTo.Add(new MacroTemplate { MacroName = lstMacroValue, MacroValue = monthYear });
                }
                //Start EEC
                if (toDate >= date24)
                {
                    // Both conditions must hold: the master list defines @@EECAmt in any case, and
                    // some template macro name contains @@EECAMT after upper-casing, so a template
                    // using only @@EECAmt1 still qualifies.
                    if ((lstMacroMaster.Any(x => x.MacroName.ToLower() == "@@EECAmt".ToLower())) && ((lstMacroTemp.Any(x => x.MacroName.ToUpper().Contains("@@EECAMT")))))
                    {
                        // On or after the date24 cut-off, both EEC keys get 25 and, below, both
                        // ERC keys get 75.
                        lstReplaceTo.Add(new MacroTemplate { MacroName = "@@EECAmt1", MacroValue = 25 });
                        lstReplaceTo.Add(new MacroTemplate { MacroName = "@@EECAmt2", MacroValue = 25 });
                    }
                    //End EEC
                    //Start ERC
                    if ((lstMacroMaster.Any(x => x.MacroName.ToLower() == "@@ERCAmt".ToLower())) && ((lstMacroTemp.Any(x => x.MacroName.ToUpper().Contains("@@ERCAMT")))))
                    {
                        // Uses the same two-part test as the EEC block, but on the @@ERCAmt name.
                        lstReplaceTo.Add(new MacroTemplate { MacroName = "@@ERCAmt1", MacroValue = 75 });
                        lstReplaceTo.Add(new MacroTemplate { MacroName = "@@ERCAmt2", MacroValue = 75 });
                    }
                    //End ERC
                }
                else
                {
                    //Start EEC
                    if ((lstMacroMaster.Any(x => x.MacroName.ToLower() == "@@EECAmt".ToLower())) && ((lstMacroTemp.Any(x => x.MacroName.ToUpper().Contains("@@EECAMT")))))
                    {
                        // Before the cut-off the pairs differ: EEC gets 6 and 12, and ERC gets 18
                        // and 36 below.
                        lstReplaceTo.Add(new MacroTemplate { MacroName = "@@EECAmt1", MacroValue = 6 });
                        lstReplaceTo.Add(new MacroTemplate { MacroName = "@@EECAmt2", MacroValue = 12 });
                    }
                    //End EEC
                    //Start ERC
                    if ((lstMacroMaster.Any(x => x.MacroName.ToLower() == "@@ERCAmt".ToLower())) && ((lstMacroTemp.Any(x => x.MacroName.ToUpper().Contains("@@ERCAMT")))))
                    {
                        lstReplaceTo.Add(new MacroTemplate { MacroName = "@@ERCAmt1", MacroValue = 18 });
                        lstReplaceTo.Add(new MacroTemplate { MacroName = "@@ERCAmt2", MacroValue = 36 });
                    }
                    //End ERC
                }
                ////End Misc
            }
            catch (Exception ex)
            {
                Type Tx = Type.GetType(MYNAMESPACE);
                // Logged as a DB exception with a fixed message, whatever the actual cause was.
                ExceptionHandler.ExceptionLog("Can not get record of FormA1 master.", ex, Tx, ExceptionHandler.ExceptionType.DBException);
                // Null, not an empty list, signals failure, and any replacements gathered before
                // the exception are discarded.
                lstReplaceTo = null;
            }
            // On success the list holds the matched company macros, the table and month macros,
            // and the EEC/ERC pairs only when the template asks for them.
            return lstReplaceTo;
        }
    }
}
