/*
 * Builds a per-employee, per-month bonus grid for a range of month-year codes and turns the same
 * figures into Bonus records, HTML register rows and saved bonus amounts. GetBonusGenerationData
 * and GetBonusGenerationData_New each query the report writer for one row per employee and month.
 * They compute each month's bonus from limits, a percentage, caps and a minimum. Each returns a
 * DataTable and, through ref lists, the register entries and the employee codes to print.
 * GetBonusRegisterData passes those entries to RowBuilder to fill template macros, SaveBonus
 * writes each entry's total bonus to a salary column, and ValidateData checks the settings first.
 * The company code decrypted in the constructor is shared state used to build the report writer,
 * salary process, salary slip and company data objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic;

namespace DaldeNix.BLL
{
    /// <summary>
    /// This class is used for Bonus Generation
    /// </summary>
    public class BonusGenerationManager
    {
        #region Variables

        /// <summary>
        /// define the namespace 
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.BonusGeneration";

        /// <summary>
        /// Object contains the login user detail
        /// </summary>
        SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity = null;

        /// <summary>
        /// provide the functionality of reporting
        /// </summary>
        DaldeNix.DAL.ReportWriter.ReportWriterDB objReportWriterDB = null;

        /// <summary>
        /// provide the functionality of salary structure
        /// </summary>
        DaldeNix.DAL.SalaryStructureDB objSalaryStructureDB = null;
        /// <summary>
        /// Data-access object for salary processing. The constructor leaves it null; GetMonthYear
        /// and GetNotProcessEmpcode create a new one before each use.
        /// </summary>
        DaldeNix.DAL.SalaryProcessDB objSalaryProcessDB = null;
        /// <summary>
        /// Contain the Module name 
        /// </summary>
        public static string MODULENAME = "Bonus Generation";

        // decrypted company code of the logged in user
        string mCompanyCode = string.Empty;
        #endregion
        #region Constructor
        /// <summary>
        /// This constructor initialize the classmembers and create instance of managers
        /// </summary>
        /// <param name="objSpineUserIdentity">object contains the login user detail</param>
        public BonusGenerationManager(SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            // The identity is kept because later calls pass it on to the report writer and to the
            // salary structure, salary structure manager and company data objects.
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The company code arrives encrypted in the identity and is decrypted once here, with
            // a key from getHashKey. The plain value in mCompanyCode is what the report writer,
            // salary process, salary slip and company data objects are constructed with.
            mCompanyCode = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);

            // Only the report writer is created up front, because both grid builders query it. The
            // other data objects are created inside the methods that use them.
            objReportWriterDB = new DaldeNix.DAL.ReportWriter.ReportWriterDB(mCompanyCode);
        }
        #endregion
        #region Public members

        /// <summary>
        /// Date: 02.11.2017
        /// Method:GetBonusGenerationData
        /// Purpose:Get the Bonus Generation Data from ReportWriter
        /// </summary>
        public System.Data.DataTable GetBonusGenerationData(DraroTro.BO.StandardFilters objStandardFilters, DraroTro.BO.Salary.BonusGeneration objBonusGeneration, ref List<DraroTro.BO.Salary.Bonus> lstBonusRegister, ref List<SpinePayCommon.BO.PaySlipFilter> lstEmployeeList, int ReportType, ref string errMsg)
        {
            // Builds the grid in three stages. First it queries one row per employee and month,
            // plus a second pay-history query when CheckOnSalaryStructure is set. Next it turns
            // each employee's rows into a block of labelled rows with one column per month. Last
            // it stacks the blocks and can add grand totals. An exception is logged and gives
            // null; by then the ref lists may already hold new, partly filled lists. A null or
            // empty query result is returned unchanged, and the result is null when no employee
            // passes the days-present filter.
            try
            {
                System.Data.DataTable dtoriginal = null, dt2 = null;
                objSalaryStructureDB = new DaldeNix.DAL.SalaryStructureDB(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.BONUS, objSpineUserIdentity);

                SpinePayCommon.BO.FilterAndFields objFilterAndFields = new SpinePayCommon.BO.FilterAndFields();
                SpinePayCommon.BO.ReportFilters objReportFilters = new SpinePayCommon.BO.ReportFilters();
                // Maps each requested field name to a table reference with an M or S suffix;
                // GetPageFieldLstFrmDictionary turns these pairs into the query's page fields.
                // Dictionary keys must be unique, so each field can be added only once; a second
                // Add of the same name would throw and end in a null result.
                Dictionary<string, string> qryStringDictionary = new Dictionary<string, string>();
                // The parameter dictionary must exist before the range and employee-status values
                // are added to it further down.
                objFilterAndFields.ExtraFilterCondition.fieldParameters = new Dictionary<string, object>();

                System.Data.DataTable dtmul = new System.Data.DataTable();

                //Start from, upto date.
                System.Text.StringBuilder extraFilter = new System.Text.StringBuilder();
                // Later filled with one month-year code per month of the range. The same strings
                // serve as the grid's month column names while the blocks are built.
                System.Collections.Generic.List<string> mnthYear_List = new List<string>();

                // The range bounds are integer month-year codes. The same two values become the
                // SQL parameters of the employee subquery and the start and end of the
                // month-column loop.
                objFilterAndFields.ReportFilters.fromMnth_year = objBonusGeneration.frmMnth_year;
                objFilterAndFields.ReportFilters.toMnth_year = objBonusGeneration.toMnth_year;
                // IsPaidIn tells the report writer which month column drives the range. It matches
                // the choice between paidin and mnth_year made just below.
                objFilterAndFields.ReportFilters.IsPaidIn = objBonusGeneration.PaidIn;

                qryStringDictionary.Add("emp_code", "empinfo.M");
                qryStringDictionary.Add("emp_t_code", "empinfo.M");
                qryStringDictionary.Add("emp_name", "empinfo.M");
                qryStringDictionary.Add("gradeid", "empinfo.M");
                qryStringDictionary.Add("ticket_no", "empinfo.M");
                qryStringDictionary.Add("DesigName", "DESIGMASTER.M");
                qryStringDictionary.Add("do_birth", "empinfo.M");
                qryStringDictionary.Add("sex", "empinfo.M");
                qryStringDictionary.Add("marital_status", "empinfo.M");
                qryStringDictionary.Add("father_name", "empinfo.M");
                qryStringDictionary.Add("Husband_name", "empinfo.M");
                qryStringDictionary.Add("com_name", "user_info.M");
                // The month key comes from the days table when the salary-structure check is on
                // and from the allowance table otherwise. PaidIn decides whether that key is the
                // paid-in month or the salary month.
                if (objBonusGeneration.PaidIn)
                {
                    if (objBonusGeneration.CheckOnSalaryStructure)
                    {
                        qryStringDictionary.Add("paidin", "DaysSal.M");
                    }
                    else
                    {
                        qryStringDictionary.Add("paidin", "ALLOWSAL.M");
                    }

                }
                else
                {
                    if (objBonusGeneration.CheckOnSalaryStructure)
                    {
                        qryStringDictionary.Add("mnth_year", "DaysSal.M");

                    }
                    else
                    {
                        qryStringDictionary.Add("mnth_year", "ALLOWSAL.M");
                    }
                }
                qryStringDictionary.Add("tot_day", "DaysSal.S");
                qryStringDictionary.Add("day_present", "DaysSal.S");
                // PrintDaysPresent fetches only the computed day_present_cal column; otherwise
                // day_paid is fetched with the leave columns. The row loop copies whichever was
                // fetched into day_present, so this choice and that copy must stay in step.
                if (objBonusGeneration.PrintDaysPresent)
                {
                    qryStringDictionary.Add("day_present_cal", "DaysSal.S");

                }
                else
                {
                    qryStringDictionary.Add("day_paid", "DaysSal.S");
                    qryStringDictionary.Add("sk_leave", "DaysSal.S");
                    qryStringDictionary.Add("priv_leave", "DaysSal.S");
                    qryStringDictionary.Add("cas_leave", "DaysSal.S");
                    qryStringDictionary.Add("compen_leave_enjoy", "DaysSal.S");
                    qryStringDictionary.Add("OthLeave", "DaysSal.S");
                    qryStringDictionary.Add("L1", "DaysSal.S");
                    qryStringDictionary.Add("L2", "DaysSal.S");
                    qryStringDictionary.Add("L3", "DaysSal.S");
                    qryStringDictionary.Add("L4", "DaysSal.S");
                    qryStringDictionary.Add("L5", "DaysSal.S");
                }

                // The returned page field objects are edited in place by the next steps: captions,
                // sort flags and extra calculated fields are all set on them before the query
                // runs.
                System.Collections.Generic.List<SpinePayCommon.BO.PageField> pageFieldLst = objReportWriterDB.GetPageFieldLstFrmDictionary(qryStringDictionary);

                if (!objBonusGeneration.PaidIn)
                {
                    // When the salary month is used, its caption becomes paidin so that every
                    // later step can read row["paidin"] in either mode. If no mnth_year field
                    // comes back, FirstOrDefault yields null and the assignment throws, which the
                    // outer catch turns into a null result.
                    pageFieldLst.Where(x => Convert.ToString(x.FieldName ?? "").ToLower() == "mnth_year").FirstOrDefault().FieldCaption = "paidin";
                }

                //sorting order start
                pageFieldLst.Where(x => Convert.ToString(x.FieldName ?? "").ToLower() == objBonusGeneration.OrderBy)
                    .Select(x => { x.Sorting = true; return x; })
                    .ToList();
                //sorting order end

                SpinePayCommon.BO.PageField objPageField = new SpinePayCommon.BO.PageField();
                // A calculated column marked calcfld. Its FieldValue is the user's CalculateOn
                // expression, evaluated over the allowance, deduction and variable salary tables
                // and returned under the caption CalculatedAmt. The row loop reads this as each
                // month's salary base.
                objPageField.TabName = "calcfld";
                objPageField.FieldValue = objBonusGeneration.CalculateOn;
                objPageField.FieldCaption = "CalculatedAmt";
                objPageField.lstCalcFieldTables = new List<string>();
                objPageField.lstCalcFieldTables.Add("ALLOWSAL");
                objPageField.lstCalcFieldTables.Add("DEDSAL");
                objPageField.lstCalcFieldTables.Add("VARSAL");

                pageFieldLst.Add(objPageField);

                // Last calendar day of the closing month, used as the latest joining date and as
                // the upper leaving date in the left-employee range.
                System.DateTime endDate = SylaTec.CommonFunctions.GetLastDateOfMonth(SylaTec.CommonFunctions.GetMnthFromMnthYear(objBonusGeneration.toMnth_year), SylaTec.CommonFunctions.GetYearFromMnthYear(objBonusGeneration.toMnth_year));

                // Keeps only employees with at least one days-table row in the range whose
                // day_present is above zero. The ? markers are positional, and the values are
                // added to fieldParameters in the same order as the markers are appended. Keep the
                // two in step when editing.
                extraFilter.Append(" and empinfo.emp_Code in (select emp_code from dayssal ");
                if (objBonusGeneration.PaidIn)
                {
                    extraFilter.Append(" where paidin >= ? ");
                    extraFilter.Append(" and paidin <= ? ");
                }
                else
                {
                    extraFilter.Append(" where mnth_year >= ? ");
                    extraFilter.Append(" and mnth_year <= ? ");
                }
                extraFilter.Append(" and day_present > 0 ) ");

                // Both range values are stored under paidin keys, even when the subquery filters
                // on mnth_year.
                objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("paidin_from", objBonusGeneration.frmMnth_year);
                objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("paidin_to", objBonusGeneration.toMnth_year);
                
                // Any EmployeeStatus other than Current or Left adds no joining or leaving
                // condition, so everyone who passes the subquery and the standard filters is
                // included.
                if (objStandardFilters.EmployeeStatus == "Current")
                {
                    // Without IncludeLeftEmployees, only staff whose leaving date is now or later
                    // and who joined by the range end are kept.
                    if (!objBonusGeneration.IncludeLeftEmployees)
                    {
                        extraFilter.Append(" and empinfo.do_left >= ? ");
                        extraFilter.Append(" and empinfo.do_join <= ? ");
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("do_left_Current", DateTime.Now);
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("do_join_Current", endDate);
                    }
                    else
                    {
                        // This branch also writes EmpFromDate and EmpToDate on the caller's filter
                        // object. It moves the leaving bound back to the first day of the opening
                        // month, so people who left during the range stay in.
                        objStandardFilters.EmpFromDate = SylaTec.CommonFunctions.GetStartDateOfMonth(objBonusGeneration.frmMnth_year);
                        objStandardFilters.EmpToDate = SylaTec.CommonFunctions.GetStartDateOfMonth(objBonusGeneration.toMnth_year);
                        extraFilter.Append(" and empinfo.do_left >= ? ");
                        extraFilter.Append(" and empinfo.do_join <= ? ");
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("do_left_Current", SylaTec.CommonFunctions.GetStartDateOfMonth(objBonusGeneration.frmMnth_year));
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("do_join_Current", endDate);

                    }
                }

                else if (objStandardFilters.EmployeeStatus == "Left")
                {
                    // For the Left status, the narrow form keeps anyone whose leaving date has
                    // already passed and who joined by the range end. With IncludeLeftEmployees,
                    // the leaving date must instead fall between the first day of the opening
                    // month and the last day of the closing month.
                    if (!objBonusGeneration.IncludeLeftEmployees)
                    {
                        extraFilter.Append(" and empinfo.do_left <= ? ");
                        extraFilter.Append(" and empinfo.do_join <= ? ");
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("do_left_Left", DateTime.Now);
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("do_join_Left", endDate);
                    }
                    else
                    {
                        extraFilter.Append(" and empinfo.do_left >= ? ");
                        extraFilter.Append(" and empinfo.do_left <= ? ");
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("do_left_Left", SylaTec.CommonFunctions.GetStartDateOfMonth(objBonusGeneration.frmMnth_year));
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("do_join_Left", endDate);
                    }
                }

                // add a dynamic calculated field for the advance bonus
                if (!System.String.IsNullOrEmpty(objBonusGeneration.AdvanceBonus))
                {
                    // A second calcfld field evaluates the AdvanceBonus expression per row, and
                    // the row loop sums it per employee into advance_bonus. It is added after
                    // CalculatedAmt, so CalculatedAmt stays the first calcfld entry that the
                    // salary-structure step finds.
                    objPageField = new SpinePayCommon.BO.PageField();
                    objPageField.TabName = "calcfld";
                    objPageField.FieldValue = objBonusGeneration.AdvanceBonus;
                    objPageField.FieldCaption = "AdvanceBonus";
                    pageFieldLst.Add(objPageField);

                }

                // The filter text, the standard filters and the page fields are attached only now,
                // after every condition and field has been appended.
                objFilterAndFields.ExtraFilterCondition.FilterCondition = extraFilter.ToString();
                objFilterAndFields.Filters = objStandardFilters;
                objFilterAndFields.PageFieldList = pageFieldLst;
                // dtoriginal holds one row per employee and month. errMsg is passed by reference,
                // so the report writer can set a message the caller sees.
                dtoriginal = objReportWriterDB.GetReportWriterData(objFilterAndFields, this.objSpineUserIdentity, ref errMsg,false,false);

                // The salary-structure check runs the query again with the calculated field
                // pointed at the pay-history table, joined on mnth_year, and with arrears and
                // supplementary rows off. Its CalculatedAmt, found per employee and paidin,
                // becomes the salary tested against the limits. The bonus itself is still a
                // percentage of the first query's amount.
                if (objBonusGeneration.CheckOnSalaryStructure)
                {
                    // FirstOrDefault finds the CalculatedAmt field because it was added before the
                    // optional AdvanceBonus field. The StringBuilder keeps all earlier conditions
                    // and gains the join.
                    pageFieldLst.Where(x => x.TabName.ToLower() == "calcfld").FirstOrDefault().lstCalcFieldTables = new List<string>() { "EMPPAYHIS" };
                    objFilterAndFields.PageFieldList = pageFieldLst;
                    extraFilter.Append(" and DAYSSAL.mnth_year = EMPPAYHIS.mnth_year ");
                    objFilterAndFields.ExtraFilterCondition.FilterCondition = extraFilter.ToString();
                    objFilterAndFields.ReportFilters.ArrearsPaidIn = false;
                    objFilterAndFields.ReportFilters.Supplementary = false;

                    dt2 = objReportWriterDB.GetReportWriterData(objFilterAndFields, this.objSpineUserIdentity, ref errMsg,false,false);
                }
               
                // Manage employees of same grade
                objFilterAndFields = new SpinePayCommon.BO.FilterAndFields();
                // The field list and filter object are reset here. Both queries have finished, and
                // only their DataTables are used from now on.
                pageFieldLst = new List<SpinePayCommon.BO.PageField>();
                mnthYear_List = new List<string>();
                List<int> lstemp_code = new List<int>();
                // The ref lists are replaced rather than cleared, so the caller always gets fresh
                // lists and any lists it passed in are dropped.
                lstBonusRegister = new List<DraroTro.BO.Salary.Bonus>();
                lstEmployeeList = new List<SpinePayCommon.BO.PaySlipFilter>();
                DraroTro.BO.Salary.Bonus objBonus = null;
                DataTable tempDt = null;
                DataTable dtMax = null;
                DataRow dr = null;
                DataTable finaldt = new DataTable();

                // A null or empty query result skips all grid building and is returned unchanged.
                if (dtoriginal != null && dtoriginal.Rows.Count > 0)
                {
                    // dtmul is a template with no rows: two name columns, one column per month
                    // code, then Total. Month columns therefore sit at indexes 2 to Count-2 and
                    // Total is last. Every later loop that starts at index 2 relies on this.
                    dtmul.Columns.Add("Employee Code");
                    dtmul.Columns.Add("Employee Name");

                    DateTime from = SylaTec.CommonFunctions.GetStartDateOfMonth(objBonusGeneration.frmMnth_year);
                    DateTime to = SylaTec.CommonFunctions.GetStartDateOfMonth(objBonusGeneration.toMnth_year);
                    // Steps month by month from the first day of the opening month to the first
                    // day of the closing month, both included, so a twelve-month range adds twelve
                    // columns. The column names are the numeric month codes, so a row's paidin
                    // value addresses its column directly.
                    for (DateTime date = from; date <= to; date = date.AddMonths(1))
                    {
                        mnthYear_List.Add(System.Convert.ToString(SylaTec.CommonFunctions.MonthYear(date.Year, date.Month)));
                        dtmul.Columns.Add(System.Convert.ToString(SylaTec.CommonFunctions.MonthYear(date.Year, date.Month)));
                    }

                    dtmul.Columns.Add("Total");

                    // Distinct employee codes, in the order they first appear in the query result.
                    // Each one becomes one block of rows in the grid.
                    lstemp_code = dtoriginal.AsEnumerable().Select(x => Convert.ToInt32(x["emp_code"])).Distinct().ToList();
                    if (lstemp_code != null)
                    {
                        for (int i = 0; i < lstemp_code.Count; i++)
                        {
                            // Row positions in an employee block. With days shown, the block is
                            // header, blank, No. of Days (2), Days Paid (3), Calculated Amt. (4),
                            // Bonus Salary (5), isBonuscal (6) and a trailing blank (7). Without
                            // days the two day rows are absent, so Calculated is 2, Bonus 3 and
                            // isBonuscal 4. The defaults here are the without-days layout; they
                            // move when the day rows are added.
                            int rowDays = 2, rowPaid = 3, rowCalc = 2, rowBonus = 3, rowIsBonus = 4;

                            // Month code mapped to the salary tested against the limits for that
                            // month. The month pass below prefers this value over the amount shown
                            // in the grid.
                            Dictionary<int, double> dicPaidin = new Dictionary<int, double>();

                            tempDt = new DataTable();
                            dtMax = new DataTable();

                            // The row filter picks this employee's rows and ToTable copies them.
                            // Edits to tempDt, such as the day_present overwrite, therefore leave
                            // dtoriginal as it was.
                            dtoriginal.DefaultView.RowFilter = "emp_code ='" + lstemp_code[i] + "'";
                            tempDt = dtoriginal.DefaultView.ToTable();

                            // Personal details come from the first matching row only; values that
                            // differ in later month rows are ignored.
                            string temp_code = dtoriginal.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == lstemp_code[i]).Select(a => Convert.ToString(a["emp_t_code"])).FirstOrDefault();
                            string name = dtoriginal.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == lstemp_code[i]).Select(a => Convert.ToString(a["emp_name"])).FirstOrDefault();
                            int grade = dtoriginal.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == lstemp_code[i]).Select(a => Convert.ToInt32(a["gradeid"])).FirstOrDefault();
                            string desig = dtoriginal.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == lstemp_code[i]).Select(a => Convert.ToString(a["DesigName"])).FirstOrDefault();
                            string sex = dtoriginal.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == lstemp_code[i]).Select(a => Convert.ToString(a["sex"])).FirstOrDefault();
                            string mstatus = dtoriginal.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == lstemp_code[i]).Select(a => Convert.ToString(a["marital_status"])).FirstOrDefault();
                            string fname = dtoriginal.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == lstemp_code[i]).Select(a => Convert.ToString(a["father_name"])).FirstOrDefault();
                            string hname = dtoriginal.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == lstemp_code[i]).Select(a => Convert.ToString(a["Husband_name"])).FirstOrDefault();
                            int paidin = dtoriginal.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == lstemp_code[i]).Select(a => Convert.ToInt32(a["paidin"])).FirstOrDefault();
                            // A row with no birth date makes Convert.ToDateTime throw, and the
                            // outer catch then returns null for the whole grid.
                            DateTime dob = dtoriginal.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == lstemp_code[i]).Select(a => Convert.ToDateTime(a["do_birth"])).FirstOrDefault();
                            string com_name = dtoriginal.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == lstemp_code[i]).Select(a => Convert.ToString(a["com_name"])).FirstOrDefault();
                            // Yes when the fifteenth birthday is on or before the current moment.
                            // It is measured against today, not against the end of the bonus
                            // range.
                            string yearcomp = Convert.ToString(Convert.ToDateTime(dob.AddYears(15)) <= DateTime.Now ? "Yes" : "No");

                            double advBonusTotal = 0;
                            if (!string.IsNullOrEmpty(objBonusGeneration.AdvanceBonus))
                            {
                                // Sums the AdvanceBonus column over every month row of this
                                // employee. An empty cell counts as zero instead of failing the
                                // conversion.
                                advBonusTotal = dtoriginal.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == lstemp_code[i]).Sum(a => string.IsNullOrEmpty(a["AdvanceBonus"].ToString()) ? 0 : Convert.ToDouble(a["AdvanceBonus"]));
                            }

                            // Merging the empty template copies only its columns, so each employee
                            // starts with a fresh table that has the month layout.
                            dtMax.Merge(dtmul);
                            dr = dtMax.NewRow();
                            // The header row carries the HTML-encoded code and name in bold. The
                            // Bonus record later reads this marked-up name back as emp_name.
                            dr[0] = Convert.ToString("<strong>" + System.Net.WebUtility.HtmlEncode(temp_code) + "</strong>");
                            dr[1] = Convert.ToString("<strong>" + System.Net.WebUtility.HtmlEncode(name) + "</strong>");
                            dtMax.Rows.Add(dr);
                            dtMax.Rows.Add("");
                            // Row labels go into column 1, the Employee Name column. The
                            // grand-total code matches rows by these exact label strings, so
                            // renaming a label here breaks those sums.
                            if (!objBonusGeneration.WithOutDays)
                            {
                                dtMax.Rows.Add("");
                                dtMax.Rows.Add("");
                                dtMax.Rows[rowDays][1] = "No. of Days";
                                dtMax.Rows[rowPaid][1] = "Days Paid";
                                // Adding the two day rows pushes the calculated, bonus and marker
                                // rows down by two.
                                rowCalc = 4;
                                rowBonus = 5;
                                rowIsBonus = 6;
                            }
                            dtMax.Rows.Add("");
                            dtMax.Rows.Add("");
                            dtMax.Rows.Add("");
                            dtMax.Rows[rowCalc][1] = "Calculated Amt.";
                            dtMax.Rows[rowBonus][1] = "Bonus Salary";
                            // isBonuscal is a working row. A month cell set to Y there means its
                            // bonus has already been recomputed with that month's own cap. The row
                            // is deleted before the block is merged into the result.
                            dtMax.Rows[rowIsBonus][1] = "isBonuscal";
                            dtMax.Rows.Add("");

                            // For each month row: write days, calculated amount and a provisional
                            // bonus, then run the capped recomputation over every month that has
                            // an amount and no Y marker yet.
                            for (int k = 0; k < tempDt.Rows.Count; k++)
                            {
                                double total_day = 0, day_paid = 0, monthsBonus = 0, calculatedAmt = 0, salaryToCheck = 0, calculatedAmtCmp = 0;
                                // days field as per passed parameter (PrintDaysPresent)
                                if (!objBonusGeneration.PrintDaysPresent)
                                {
                                    // day_present is overwritten with whichever days column was
                                    // fetched, so the rest of the loop reads one column in both
                                    // modes.
                                    tempDt.Rows[k]["day_present"] = tempDt.Rows[k]["day_paid"];
                                }
                                else
                                {
                                    tempDt.Rows[k]["day_present"] = tempDt.Rows[k]["day_present_cal"];
                                }

                                // Total days are read only when days are shown; otherwise
                                // total_day stays 0 and nothing is written to the day rows.
                                if (!objBonusGeneration.WithOutDays)
                                {
                                    total_day = Convert.ToDouble(tempDt.Rows[k]["tot_day"]);
                                }
                                day_paid = Convert.ToDouble(tempDt.Rows[k]["day_present"]);
                                calculatedAmt = Convert.ToDouble(tempDt.Rows[k]["CalculatedAmt"]);

                                // Looks up the second query's amount for the same employee and
                                // paidin month. With no second query, or no matching row, the
                                // value is 0, because FirstOrDefault over doubles yields 0.
                                calculatedAmtCmp = dt2 != null && dt2.Rows.Count > 0 ?dt2.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(tempDt.Rows[k]["emp_code"]) && Convert.ToInt32(x["paidin"]) == Convert.ToInt32(tempDt.Rows[k]["paidin"])).Select(a => Convert.ToDouble(a["CalculatedAmt"])).FirstOrDefault(): 0;

                                // Example: with the check on, a pay-history amount of 12000 is the
                                // value compared with the limits, even if CalculatedAmt is 15000.
                                salaryToCheck = objBonusGeneration.CheckOnSalaryStructure  ? calculatedAmtCmp : calculatedAmt;

                                // Eligibility is LowerLimit < salary <= UpperLimit. Example with
                                // Bonus 8.33, CalcOnMaximumSalary 7000 and limits 0 to 21000: a
                                // salary of 10000 is eligible and at or above the cap, giving 7000
                                // × 8.33 / 100 = 583.1, while 5000 gives 416.5. Outside the limits
                                // the bonus stays 0.
                                if (salaryToCheck <= objBonusGeneration.UpperLimit && salaryToCheck > objBonusGeneration.LowerLimit)
                                {
                                    if (salaryToCheck < objBonusGeneration.CalcOnMaximumSalary)
                                    {
                                        monthsBonus = calculatedAmt * objBonusGeneration.Bonus / 100;
                                    }
                                    else
                                    {
                                        monthsBonus = objBonusGeneration.CalcOnMaximumSalary * objBonusGeneration.Bonus / 100;
                                    }
                                }

                                if (!objBonusGeneration.WithOutDays)
                                {
                                    // Cells are addressed by the paidin value used as a column
                                    // name, which matches the month codes generated for the
                                    // columns.
                                    dtMax.Rows[rowDays][Convert.ToString(tempDt.Rows[k]["paidin"])] = total_day;
                                    dtMax.Rows[rowPaid][Convert.ToString(tempDt.Rows[k]["paidin"])] = day_paid;
                                }
                                dtMax.Rows[rowCalc][Convert.ToString(tempDt.Rows[k]["paidin"])] = calculatedAmt;

                                // Only the first row for a month records its tested salary. A
                                // later row for the same month still overwrites the grid cells but
                                // not this entry.
                                if (!dicPaidin.ContainsKey(Convert.ToInt32(tempDt.Rows[k]["paidin"])))
                                {
                                    dicPaidin.Add(Convert.ToInt32(tempDt.Rows[k]["paidin"]), salaryToCheck);
                                }
                                
                                // The minimum replaces a smaller computed bonus only for eligible
                                // months with a positive tested salary. Example: MinRs 100 and a
                                // computed 50 gives 100; an ineligible month keeps 0.
                                if (objBonusGeneration.MinRs > monthsBonus && salaryToCheck > 0 && salaryToCheck <= objBonusGeneration.UpperLimit && salaryToCheck > objBonusGeneration.LowerLimit)
                                {
                                    // round off only when it's manually selected
                                    if (objBonusGeneration.RoundOfIndividual)
                                    {
                                        // RoundOff is applied to the month cell only when
                                        // RoundOfIndividual is set; otherwise the unrounded value
                                        // is stored.
                                        dtMax.Rows[rowBonus][Convert.ToString(tempDt.Rows[k]["paidin"])] = SylaTec.CommonFunctions.RoundOff(objBonusGeneration.MinRs);
                                    }
                                    else
                                    {
                                        dtMax.Rows[rowBonus][Convert.ToString(tempDt.Rows[k]["paidin"])] = objBonusGeneration.MinRs;
                                    }
                                }
                                else
                                {
                                    // round off only when it's manually selected
                                    if (objBonusGeneration.RoundOfIndividual)
                                    {
                                        dtMax.Rows[rowBonus][Convert.ToString(tempDt.Rows[k]["paidin"])] = SylaTec.CommonFunctions.RoundOff(monthsBonus);
                                    }
                                    else
                                    {
                                        dtMax.Rows[rowBonus][Convert.ToString(tempDt.Rows[k]["paidin"])] = monthsBonus;
                                    }
                                }

                                // After every row, each month with a calculated amount and no Y
                                // marker is recomputed with that month's own cap from
                                // GetMonthMaxSalary. It is then marked Y so that later rows of
                                // this employee leave it alone. This replaces the provisional
                                // value written above.
                                for (int mnth = 0; mnth < mnthYear_List.Count; mnth++)
                                {
                                    // Months not yet filled by any row are skipped here and picked
                                    // up once their own row has been processed.
                                    if (Convert.ToString(dtMax.Rows[rowCalc][mnthYear_List[mnth]]) != string.Empty && Convert.ToString(dtMax.Rows[rowIsBonus][mnthYear_List[mnth]]) == string.Empty)
                                    {
                                        double Rows4 = Convert.ToDouble(dtMax.Rows[rowCalc][mnthYear_List[mnth]]);
                                        // With WithOutDays the day rows do not exist, so both day
                                        // counts are 0 and the proration below never applies.
                                        double Row3 = objBonusGeneration.WithOutDays ? 0 : Convert.ToDouble(dtMax.Rows[rowPaid][mnthYear_List[mnth]]);
                                        double Row2 = objBonusGeneration.WithOutDays ? 0 : Convert.ToDouble(dtMax.Rows[rowDays][mnthYear_List[mnth]]);
                                        // Prefers the salary stored for this month in dicPaidin
                                        // and falls back to the calculated amount shown in the
                                        // grid.
                                        double salaryForLimit = dicPaidin.ContainsKey(Convert.ToInt32(mnthYear_List[mnth])) ? dicPaidin[Convert.ToInt32(mnthYear_List[mnth])] : Rows4;

                                        // A month outside the limits gets no Y marker. It is
                                        // examined again after each later row and keeps the
                                        // provisional bonus from the first step.
                                        if (salaryForLimit <= objBonusGeneration.UpperLimit && salaryForLimit > objBonusGeneration.LowerLimit)
                                        {
                                            // The month number comes from the month code and
                                            // selects one of the twelve monthly caps. Example: a
                                            // cap of 0 gives a bonus of 0 × Bonus / 100 = 0, so
                                            // the minimum branch below applies.
                                            double maxSalary = GetMonthMaxSalary(SylaTec.CommonFunctions.GetMnthFromMnthYear(Convert.ToInt32(mnthYear_List[mnth])), objBonusGeneration);
                                            if (salaryForLimit < maxSalary)
                                            {
                                                monthsBonus = Rows4 * objBonusGeneration.Bonus / 100;
                                            }
                                            else
                                            {
                                                monthsBonus = maxSalary * objBonusGeneration.Bonus / 100;
                                            }


                                            // Max salary limit on presented days
                                            double amount = 0;
                                            // The minimum again wins over a smaller capped
                                            // percentage; unlike the first step, no
                                            // positive-salary test is made here.
                                            if (objBonusGeneration.MinRs > monthsBonus)
                                            {
                                                // With MaxSalaryonPresentDay and both day counts
                                                // non-zero, the minimum is scaled by days paid over
                                                // total days. Example: MinRs 100, 30 total days and
                                                // 15 paid gives 100 / 30 × 15 = 50.
                                                if (objBonusGeneration.MaxSalaryonPresentDay && (Row3 != 0 && Row2 != 0))
                                                {
                                                    amount = (objBonusGeneration.MinRs / Row2) * Row3;
                                                }
                                                else
                                                {
                                                    amount = objBonusGeneration.MinRs;
                                                }

                                                // apply round off only when manually selected
                                                if (objBonusGeneration.RoundOfIndividual)
                                                {
                                                    // The month is set to 0 when day_paid, as read from
                                                    // the current row, is zero or less; otherwise the
                                                    // amount is stored, rounded if RoundOfIndividual is
                                                    // set.
                                                    dtMax.Rows[rowBonus][mnthYear_List[mnth]] = (day_paid <= 0) ? 0 : SylaTec.CommonFunctions.RoundOff(amount);
                                                }
                                                else
                                                {
                                                    dtMax.Rows[rowBonus][mnthYear_List[mnth]] = (day_paid <= 0) ? 0 : amount;
                                                }

                                            }
                                            else
                                            {

                                                // The same proration applies to the capped
                                                // percentage. Example: 583.1 with 30 total days and
                                                // 20 paid becomes 583.1 / 30 × 20 ≈ 388.73.
                                                if (objBonusGeneration.MaxSalaryonPresentDay && (Row3 != 0 && Row2 != 0))
                                                {
                                                    amount = (monthsBonus / Row2) * Row3;
                                                }
                                                else
                                                {
                                                    amount = monthsBonus;
                                                }

                                                // apply round off only when manually selected
                                                if (objBonusGeneration.RoundOfIndividual)
                                                {
                                                    dtMax.Rows[rowBonus][mnthYear_List[mnth]] = (day_paid <= 0) ? 0 : SylaTec.CommonFunctions.RoundOff(amount);
                                                }
                                                else
                                                {
                                                    dtMax.Rows[rowBonus][mnthYear_List[mnth]] = (day_paid <= 0) ? 0 : amount;
                                                }
                                            }

                                            if (objBonusGeneration.UptoBonusAmt)
                                            {
                                                // UptoBonusAmt lowers the shown calculated amount to
                                                // the month's cap, so the totals and the register's
                                                // salary figure use the capped value. Example: an
                                                // amount of 10000 with a cap of 7000 shows 7000. Val
                                                // reads the cell's leading number.
                                                double TotalRows4 = Microsoft.VisualBasic.Conversion.Val(dtMax.Rows[rowCalc][mnthYear_List[mnth]]);
                                                dtMax.Rows[rowCalc][mnthYear_List[mnth]] = (TotalRows4 < maxSalary) ? TotalRows4 : maxSalary;
                                            }

                                            // Marks the month done, so later rows of this employee
                                            // do not recompute it.
                                            dtMax.Rows[rowIsBonus][mnthYear_List[mnth]] = "Y";
                                        }
                                    }
                                }
                            }

                            // ReduceLowerLimit rewrites each eligible month's bonus as the
                            // percentage of the capped salary minus the same percentage of
                            // LowerLimit. This replaces any minimum, proration or rounding from
                            // the first loop, and the result is stored unrounded. Example: Bonus
                            // 10, LowerLimit 3000, CalculatedAmt 5000 and CalcOnMaximumSalary 7000
                            // give 500 − 300 = 200.
                            for (int k = 0; k < tempDt.Rows.Count; k++)
                            {
                                double monthsBonus = 0, calculatedAmt = 0, calculatedAmtCmp = 0;

                                calculatedAmt = Convert.ToDouble(tempDt.Rows[k]["CalculatedAmt"]);

                                // Same pay-history lookup as in the first loop; it gives 0 when
                                // there was no second query or no matching row.
                                calculatedAmtCmp = dt2 != null && dt2.Rows.Count > 0 ? dt2.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == Convert.ToInt32(tempDt.Rows[k]["emp_code"]) && Convert.ToInt32(x["paidin"]) == Convert.ToInt32(tempDt.Rows[k]["paidin"])).Select(a => Convert.ToDouble(a["CalculatedAmt"])).FirstOrDefault() : 0;

                                // reduce lower limit in bonus
                                if (objBonusGeneration.ReduceLowerLimit)
                                {
                                    // The tested salary is the pay-history amount when the
                                    // salary-structure check is on, while the percentage is still
                                    // taken of CalculatedAmt.
                                    monthsBonus = objBonusGeneration.CheckOnSalaryStructure ? calculatedAmtCmp : calculatedAmt;

                                    if (monthsBonus <= objBonusGeneration.UpperLimit && monthsBonus > objBonusGeneration.LowerLimit)
                                    {
                                        if (monthsBonus < objBonusGeneration.CalcOnMaximumSalary)
                                        {
                                            monthsBonus = (calculatedAmt * objBonusGeneration.Bonus / 100) - (objBonusGeneration.LowerLimit * objBonusGeneration.Bonus / 100);
                                        }
                                        else
                                        {
                                            monthsBonus = (objBonusGeneration.CalcOnMaximumSalary * objBonusGeneration.Bonus / 100) - (objBonusGeneration.LowerLimit * objBonusGeneration.Bonus / 100);
                                        }
                                        dtMax.Rows[rowBonus][Convert.ToString(tempDt.Rows[k]["paidin"])] = monthsBonus;
                                    }
                                }
                            }

                            // Totals every labelled row from index 2 up to, but not including, the
                            // trailing blank, over the month columns only. Val treats blanks and
                            // the Y markers as 0, so the isBonuscal row totals 0 before it is
                            // deleted.
                            for (int l = 2; l < dtMax.Rows.Count - 1; l++)
                            {
                                double total = 0;
                                for (int m = 2; m < dtMax.Columns.Count - 1; m++)
                                {
                                    total += Microsoft.VisualBasic.Conversion.Val(string.Concat(dtMax.Rows[l][dtMax.Columns[m].ColumnName]));
                                }
                                dtMax.Rows[l]["Total"] = total;
                            }


                            // bonus total rounded to 0 decimal places
                            if (objBonusGeneration.RoundOfFinal)
                            {
                                // RoundOfFinal rounds only the bonus total, whether or not the
                                // monthly cells were rounded.
                                dtMax.Rows[rowBonus]["Total"] = SylaTec.CommonFunctions.RoundOff(Convert.ToDouble(dtMax.Rows[rowBonus]["Total"]));
                            }

                            // Deleting a row that was only added and never accepted removes it
                            // from the table at once, so every row below moves up by one. With
                            // days shown, the block shrinks to seven rows and the trailing blank
                            // becomes index 6.
                            dtMax?.Rows[rowIsBonus]?.Delete();

                            // Blank cells in the labelled rows, Total included, are set to 0, so
                            // the grid and the later Val-based sums see numbers instead of blanks.
                            for (int m = 2; m < dtMax.Columns.Count; m++)
                            {
                                for (int l = 2; l < dtMax.Rows.Count - 1; l++)
                                {
                                    if (Convert.ToString(dtMax.Rows[l][dtMax.Columns[m].ColumnName]) == string.Empty)
                                    {
                                        dtMax.Rows[l][dtMax.Columns[m].ColumnName] = 0;// bind 0 in blank cells
                                    }
                                }
                            }
                            // Without days every block is kept. With days, Rows.Count - 4 is index
                            // 3, the Days Paid row, and its total must exceed DaysPresentGreater.
                            // Example: a threshold of 30 drops an employee with 25 paid days from
                            // the grid, but that employee's register entry below is still built.
                            if (objBonusGeneration.WithOutDays)
                            {
                                finaldt.Merge(dtMax);
                            }
                            else
                            {
                                double checkEMp = Convert.ToDouble(dtMax.Rows[dtMax.Rows.Count - 4]["Total"]);
                                if (checkEMp > objBonusGeneration.DaysPresentGreater)
                                {
                                    finaldt.Merge(dtMax);
                                }
                            }
                            // Positions after the marker row was removed: name 0, Days Paid 3,
                            // Calculated Amt. 4 and Bonus Salary 5. Without days the last two
                            // shift to 2 and 3.
                            int row0 = 0, row3 = 3, row4 = 4, row5 = 5;

                            objBonus = new DraroTro.BO.Salary.Bonus();

                            objBonus.emp_code = lstemp_code[i];
                            objBonus.emp_t_code = temp_code;
                            // The name is read from the header row, so it carries the bold markup
                            // and HTML encoding added above.
                            objBonus.emp_name = Convert.ToString(dtMax.Rows[row0]["Employee Name"]);
                            objBonus.gradeid = grade;
                            objBonus.completed_year = yearcomp;
                            objBonus.desig = desig;
                            objBonus.sex = sex;
                            objBonus.marital_status = mstatus;
                            objBonus.father_name = fname;
                            objBonus.husband_name = hname;
                            objBonus.company_name = com_name;
                            if (!objBonusGeneration.WithOutDays)
                            {
                                // total_days is the Days Paid total, not the No. of Days total.
                                objBonus.total_days = Microsoft.VisualBasic.Conversion.Val(string.Concat(dtMax.Rows[row3]["Total"]));

                            }
                            else
                            {
                                row4 -= 2;
                                row5 -= 2;
                            }
                            objBonus.total_salary = Microsoft.VisualBasic.Conversion.Val(string.Concat(dtMax.Rows[row4]["Total"]));
                            objBonus.total_bonus = Microsoft.VisualBasic.Conversion.Val(string.Concat(dtMax.Rows[row5]["Total"]));
                            objBonus.advance_bonus = advBonusTotal;
                            // Paid_Date is always the current day formatted as day/month/year, not
                            // a date taken from the salary data.
                            objBonus.Paid_Date = (Convert.ToDateTime(System.DateTime.Now).ToString("dd/MM/yyyy"));

                            // Employees with no bonus are left out of the register and the
                            // employee list, except under ReportType 1, which includes everyone
                            // the query returned.
                            if (objBonus.total_bonus > 0 || ReportType == 1)
                            {
                                SpinePayCommon.BO.PaySlipFilter objPayslip = new SpinePayCommon.BO.PaySlipFilter();

                                objPayslip.EmpCode = lstemp_code[i];
                                lstEmployeeList.Add(objPayslip);

                                lstBonusRegister.Add(objBonus);
                            }
                        }
                    }
                    // finaldt is empty when every employee failed the days filter, and the method
                    // then returns null.
                    if (finaldt != null && finaldt.Rows.Count > 0)
                    {
                        if (objBonusGeneration.PrintGrandTotal)
                        {
                            // The grand-total block is header, No. of Days, Days Paid, Calculated
                            // Amt. and Bonus Salary, with no blank row after the header. Once the
                            // two day rows exist, the label at Count-3 lands on the row just after
                            // the header. Without days the block is header, Calculated Amt. and
                            // Bonus Salary.
                            finaldt.Rows.Add();
                            finaldt.Rows[finaldt.Rows.Count - 1][0] = "<strong>Grand Total</strong>";
                            finaldt.Rows.Add("");
                            if (!objBonusGeneration.WithOutDays)
                            {
                                finaldt.Rows.Add("");
                                finaldt.Rows.Add("");
                                finaldt.Rows[finaldt.Rows.Count - 3][1] = "No. of Days";
                                finaldt.Rows[finaldt.Rows.Count - 2][1] = "Days Paid";
                            }
                            finaldt.Rows.Add("");
                            finaldt.Rows[finaldt.Rows.Count - 2][1] = "Calculated Amt.";
                            finaldt.Rows[finaldt.Rows.Count - 1][1] = "Bonus Salary";

                            // Each grand-total cell sums the same column, Total included, across
                            // all rows with the matching label. The new total row carries that
                            // label too, but its cell is still empty while being summed and adds
                            // 0.
                            for (int j = 2; j < finaldt.Columns.Count; j++)
                            {
                                if (!objBonusGeneration.WithOutDays)
                                {
                                    finaldt.Rows[finaldt.Rows.Count - 4][j] = finaldt.AsEnumerable().Where(t => t.Field<string>("Employee Name") == "No. of Days").Sum(x => Microsoft.VisualBasic.Conversion.Val(string.Concat(x[finaldt.Columns[j].ColumnName])));
                                    finaldt.Rows[finaldt.Rows.Count - 3][j] = finaldt.AsEnumerable().Where(t => t.Field<string>("Employee Name") == "Days Paid").Sum(x => Microsoft.VisualBasic.Conversion.Val(string.Concat(x[finaldt.Columns[j].ColumnName])));
                                }
                                finaldt.Rows[finaldt.Rows.Count - 2][j] = finaldt.AsEnumerable().Where(t => t.Field<string>("Employee Name") == "Calculated Amt.").Sum(x => Microsoft.VisualBasic.Conversion.Val(string.Concat(x[finaldt.Columns[j].ColumnName])));

                                if (objBonusGeneration.RoundOfIndividual)
                                {
                                    // With RoundOfIndividual each employee's bonus cell is rounded
                                    // again before summing, so the grand total equals the sum of
                                    // the rounded figures.
                                    finaldt.Rows[finaldt.Rows.Count - 1][j] = finaldt.AsEnumerable().Where(t => t.Field<string>("Employee Name") == "Bonus Salary").Sum(x => SylaTec.CommonFunctions.RoundOff(Microsoft.VisualBasic.Conversion.Val(string.Concat(x[finaldt.Columns[j].ColumnName]))));
                                }
                                else
                                {
                                    finaldt.Rows[finaldt.Rows.Count - 1][j] = finaldt.AsEnumerable().Where(t => t.Field<string>("Employee Name") == "Bonus Salary").Sum(x => Microsoft.VisualBasic.Conversion.Val(string.Concat(x[finaldt.Columns[j].ColumnName])));
                                }
                            }
                        }
                        // month columns get the month name
                        for (int j = 2; j < finaldt.Columns.Count - 1; j++)
                        {
                            // Month columns are renamed from numeric codes to month names only
                            // after all code that addresses cells by code has run. The loop stops
                            // before Total.
                            finaldt.Columns[j].ColumnName = SylaTec.CommonFunctions.GetMonthYearName(Convert.ToInt32(finaldt.Columns[j].ColumnName), "MMMM");
                        }
                        dtoriginal = finaldt;
                    }
                    else
                    {
                        dtoriginal = null;
                    }
                }
                return dtoriginal;
            }
            catch (Exception ex)
            {
                // Errors are logged under this class's namespace string, and the caller sees only
                // a null result.
                System.Type type = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Bonus Generation Data .", ex, type, SylaTec.ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }

        public System.Data.DataTable GetBonusGenerationData_New(DraroTro.BO.StandardFilters objStandardFilters, DraroTro.BO.Salary.BonusGeneration objBonusGeneration, ref List<DraroTro.BO.Salary.Bonus> lstBonusRegister, ref List<SpinePayCommon.BO.PaySlipFilter> lstEmployeeList, int ReportType, ref string errMsg)
        {
            // Second grid builder with the same block layout as GetBonusGenerationData, but one
            // query and one pass per month row. Here the month key is always paidin, and the
            // salary-structure check points the calculated field at the pay-history table instead
            // of running a second query. Month columns are named by month name from the start, the
            // advance bonus is a plain variable-salary field, and there is no marker row. It
            // returns null on error or when no employee passes the days filter.
            try
            {
                System.Data.DataTable dtoriginal = null;
                objSalaryStructureDB = new DaldeNix.DAL.SalaryStructureDB(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.BONUS, objSpineUserIdentity);

                SpinePayCommon.BO.FilterAndFields objFilterAndFields = new SpinePayCommon.BO.FilterAndFields();
                SpinePayCommon.BO.ReportFilters objReportFilters = new SpinePayCommon.BO.ReportFilters();
                Dictionary<string, string> qryStringDictionary = new Dictionary<string, string>();
                objFilterAndFields.ExtraFilterCondition.fieldParameters = new Dictionary<string, object>();

                System.Data.DataTable dtmul = new System.Data.DataTable();

                //Start from, upto date.
                System.Text.StringBuilder extraFilter = new System.Text.StringBuilder();
                System.Collections.Generic.List<string> mnthYear_List = new List<string>();

                objFilterAndFields.ReportFilters.fromMnth_year = objBonusGeneration.frmMnth_year;
                objFilterAndFields.ReportFilters.toMnth_year = objBonusGeneration.toMnth_year;

                qryStringDictionary.Add("emp_code", "empinfo.M");
                qryStringDictionary.Add("emp_t_code", "empinfo.M");
                qryStringDictionary.Add("emp_name", "empinfo.M");
                qryStringDictionary.Add("gradeid", "empinfo.M");
                qryStringDictionary.Add("ticket_no", "empinfo.M");
                qryStringDictionary.Add("DesigName", "DESIGMASTER.M");
                qryStringDictionary.Add("do_birth", "empinfo.M");
                qryStringDictionary.Add("sex", "empinfo.M");
                qryStringDictionary.Add("marital_status", "empinfo.M");
                qryStringDictionary.Add("father_name", "empinfo.M");
                qryStringDictionary.Add("Husband_name", "empinfo.M");

                // The paid-in month comes from the days table under the salary-structure check and
                // from the allowance table otherwise; there is no mnth_year variant in this
                // builder.
                if (objBonusGeneration.CheckOnSalaryStructure) //for paid in 
                {
                    qryStringDictionary.Add("paidin", "DaysSal.M");
                }
                else
                {
                    qryStringDictionary.Add("paidin", "ALLOWSAL.M");
                }

                qryStringDictionary.Add("tot_day", "DaysSal.S");


                if (!string.IsNullOrEmpty(objBonusGeneration.AdvanceBonus))
                {
                    // The AdvanceBonus text is used as the name of a variable-salary field. The
                    // same text later indexes the column whose values are summed per employee.
                    qryStringDictionary.Add(objBonusGeneration.AdvanceBonus, "VarSal.S");
                }

                // Same choice of day fields as in the first builder; day_present is later
                // overwritten from whichever column was fetched.
                qryStringDictionary.Add("day_present", "DaysSal.S");
                if (objBonusGeneration.PrintDaysPresent)
                {
                    qryStringDictionary.Add("day_present_cal", "DaysSal.S");
                }
                else
                {
                    qryStringDictionary.Add("day_paid", "DaysSal.S");
                    qryStringDictionary.Add("sk_leave", "DaysSal.S");
                    qryStringDictionary.Add("priv_leave", "DaysSal.S");
                    qryStringDictionary.Add("cas_leave", "DaysSal.S");
                    qryStringDictionary.Add("compen_leave_enjoy", "DaysSal.S");
                    qryStringDictionary.Add("OthLeave", "DaysSal.S");
                    qryStringDictionary.Add("L1", "DaysSal.S");
                    qryStringDictionary.Add("L2", "DaysSal.S");
                    qryStringDictionary.Add("L3", "DaysSal.S");
                    qryStringDictionary.Add("L4", "DaysSal.S");
                    qryStringDictionary.Add("L5", "DaysSal.S");
                }

                System.Collections.Generic.List<SpinePayCommon.BO.PageField> pageFieldLst = objReportWriterDB.GetPageFieldLstFrmDictionary(qryStringDictionary);

                //sorting order start
                pageFieldLst.Where(x => Convert.ToString(x.FieldName ?? "").ToLower() == objBonusGeneration.OrderBy)
                    .Select(x => { x.Sorting = true; return x; })
                    .ToList();
                //sorting order end

                SpinePayCommon.BO.PageField objPageField = new SpinePayCommon.BO.PageField();
                objPageField.TabName = "calcfld";
                objPageField.FieldValue = objBonusGeneration.CalculateOn;
                objPageField.FieldCaption = "CalculatedAmt";
                objPageField.lstCalcFieldTables = new List<string>();

                // Under the salary-structure check, ReportFilters is replaced by a fresh object
                // with the range and with arrears, arrears adjustment and supplementary rows
                // turned off. This also drops the range values set on the original ReportFilters
                // object above.
                if (objBonusGeneration.CheckOnSalaryStructure)
                {
                    objReportFilters.fromMnth_year = objBonusGeneration.frmMnth_year;
                    objReportFilters.toMnth_year = objBonusGeneration.toMnth_year;
                    objReportFilters.ArrearsPaidIn = false;
                    objReportFilters.ArrearsAdjustIn = false;
                    objReportFilters.Supplementary = false;
                    objFilterAndFields.ReportFilters = objReportFilters;
                }

                // With the check on, the expression is evaluated over the pay-history table alone;
                // otherwise over the allowance, deduction and variable salary tables, as in the
                // first builder.
                if (objBonusGeneration.CheckOnSalaryStructure)
                {
                    objPageField.lstCalcFieldTables.Add("EMPPAYHIS");
                }
                else
                {
                    objPageField.lstCalcFieldTables.Add("ALLOWSAL");
                    objPageField.lstCalcFieldTables.Add("DEDSAL");
                    objPageField.lstCalcFieldTables.Add("VARSAL");
                }

                pageFieldLst.Add(objPageField);

                System.DateTime endDate = SylaTec.CommonFunctions.GetLastDateOfMonth(SylaTec.CommonFunctions.GetMnthFromMnthYear(objBonusGeneration.toMnth_year), SylaTec.CommonFunctions.GetYearFromMnthYear(objBonusGeneration.toMnth_year));

                // The subquery always filters on paidin, and the two range values follow in the
                // same order as the ? markers.
                extraFilter.Append(" and empinfo.emp_Code in (select emp_code from dayssal ");
                extraFilter.Append(" where paidin >= ? ");
                extraFilter.Append(" and paidin <= ? ");
                extraFilter.Append(" and day_present > 0 ) ");

                objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("paidin_from", objBonusGeneration.frmMnth_year);
                objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("paidin_to", objBonusGeneration.toMnth_year);

                // Same employee-status conditions as in the first builder, including the write to
                // the caller's EmpFromDate and EmpToDate when left employees are included.
                if (objStandardFilters.EmployeeStatus == "Current")
                {
                    if (!objBonusGeneration.IncludeLeftEmployees)
                    {
                        extraFilter.Append(" and empinfo.do_left >= ? ");
                        extraFilter.Append(" and empinfo.do_join <= ? ");
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("do_left_Current", DateTime.Now);
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("do_join_Current", endDate);
                    }
                    else
                    {
                        objStandardFilters.EmpFromDate = SylaTec.CommonFunctions.GetStartDateOfMonth(objBonusGeneration.frmMnth_year);
                        objStandardFilters.EmpToDate = SylaTec.CommonFunctions.GetStartDateOfMonth(objBonusGeneration.toMnth_year);
                        extraFilter.Append(" and empinfo.do_left >= ? ");
                        extraFilter.Append(" and empinfo.do_join <= ? ");
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("do_left_Current", SylaTec.CommonFunctions.GetStartDateOfMonth(objBonusGeneration.frmMnth_year));
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("do_join_Current", endDate);

                    }
                }

                else if (objStandardFilters.EmployeeStatus == "Left")
                {
                    if (!objBonusGeneration.IncludeLeftEmployees)
                    {
                        extraFilter.Append(" and empinfo.do_left <= ? ");
                        extraFilter.Append(" and empinfo.do_join <= ? ");
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("do_left_Left", DateTime.Now);
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("do_join_Left", endDate);
                    }
                    else
                    {
                        extraFilter.Append(" and empinfo.do_left >= ? ");
                        extraFilter.Append(" and empinfo.do_left <= ? ");
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("do_left_Left", SylaTec.CommonFunctions.GetStartDateOfMonth(objBonusGeneration.frmMnth_year));
                        objFilterAndFields.ExtraFilterCondition.fieldParameters.Add("do_join_Left", endDate);
                    }
                }
               
                objFilterAndFields.ExtraFilterCondition.FilterCondition = extraFilter.ToString();
                objFilterAndFields.Filters = objStandardFilters;
                objFilterAndFields.PageFieldList = pageFieldLst;
                // One query supplies both the amount and the tested salary; no second lookup
                // follows.
                dtoriginal = objReportWriterDB.GetReportWriterData(objFilterAndFields, this.objSpineUserIdentity, ref errMsg,false,false);

                // Manage employees of same grade
                mnthYear_List = new List<string>();
                List<int> lstemp_code = new List<int>();
                lstBonusRegister = new List<DraroTro.BO.Salary.Bonus>();
                lstEmployeeList = new List<SpinePayCommon.BO.PaySlipFilter>();
                DraroTro.BO.Salary.Bonus objBonus = null;

                DataTable tempDt = null;
                DataTable dtMax = null;
                DataRow dr = null;
                DataTable finaldt = new DataTable();

                if (dtoriginal != null && dtoriginal.Rows.Count > 0)
                {
                    dtmul.Columns.Add("Employee Code");
                    dtmul.Columns.Add("Employee Name");

                    DateTime from = SylaTec.CommonFunctions.GetStartDateOfMonth(objBonusGeneration.frmMnth_year);
                    DateTime to = SylaTec.CommonFunctions.GetStartDateOfMonth(objBonusGeneration.toMnth_year);
                    for (DateTime date = from; date <= to; date = date.AddMonths(1))
                    {
                        mnthYear_List.Add(System.Convert.ToString(SylaTec.CommonFunctions.MonthYear(date.Year, date.Month)));
                        // Columns are named by month name here. The row loop addresses cells by
                        // the same name, computed from paidin, so no renaming is needed at the
                        // end.
                        dtmul.Columns.Add(SylaTec.CommonFunctions.GetMonthYearName(SylaTec.CommonFunctions.MonthYear(date.Year, date.Month), "MMMM"));
                    }

                    dtmul.Columns.Add("Total");

                    lstemp_code = dtoriginal.AsEnumerable().Select(x => Convert.ToInt32(x["emp_code"])).Distinct().ToList();
                    if (lstemp_code != null)
                    {
                        for (int i = 0; i < lstemp_code.Count; i++)
                        {
                            // row0 and row3 are No. of Days and Days Paid (2 and 3); row4 and row5
                            // are Calculated Amt. and Bonus Salary. Without days, row4 and row5
                            // stay 2 and 3 and coincide with row0 and row3. The totals written
                            // after the loop then set the same two rows twice, with equal values.
                            int row0 = 2, row3 = 3, row4 = 2, row5 = 3;

                            tempDt = new DataTable();
                            dtMax = new DataTable();

                            // CopyToDataTable throws on an empty sequence, but the code came from
                            // this same table, so at least one row always matches.
                            tempDt = dtoriginal.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(lstemp_code[i])).CopyToDataTable();

                            // All personal details come from the employee's first month row.
                            DataRow rw1 = tempDt.AsEnumerable().FirstOrDefault();
                            string temp_code = Convert.ToString(rw1["emp_t_code"]);
                            string name = Convert.ToString(rw1["emp_name"]);
                            int grade = Convert.ToInt32(rw1["gradeid"]);
                            string desig = Convert.ToString(rw1["DesigName"]);
                            string sex = Convert.ToString(rw1["sex"]);
                            string mstatus = Convert.ToString(rw1["marital_status"]);
                            string fname = Convert.ToString(rw1["father_name"]);
                            string hname = Convert.ToString(rw1["Husband_name"]);
                            int paidin = Convert.ToInt32(rw1["paidin"]);
                            DateTime dob = Convert.ToDateTime(rw1["do_birth"]);
                            string yearcomp = Convert.ToString(Convert.ToDateTime(dob.AddYears(15)) <= DateTime.Now ? "Yes" : "No");

                            double advBonusTotal = 0;
                            if (!string.IsNullOrEmpty(objBonusGeneration.AdvanceBonus))
                            {
                                // string.Concat turns DBNull into an empty string and Val reads
                                // the leading number, so blank cells count as 0.
                                advBonusTotal = tempDt.AsEnumerable().Sum(x => Microsoft.VisualBasic.Conversion.Val(string.Concat(x[objBonusGeneration.AdvanceBonus])));
                            }
                            dtMax.Merge(dtmul);
                            dr = dtMax.NewRow();
                            dr[0] = Convert.ToString("<strong>" + System.Net.WebUtility.HtmlEncode(temp_code) + "</strong>");
                            dr[1] = Convert.ToString("<strong>" + System.Net.WebUtility.HtmlEncode(name) + "</strong>");
                            dtMax.Rows.Add(dr);
                            dtMax.Rows.Add("");
                            if (!objBonusGeneration.WithOutDays)
                            {
                                dtMax.Rows.Add("");
                                dtMax.Rows.Add("");
                                dtMax.Rows[row0][1] = "No. of Days";
                                dtMax.Rows[row3][1] = "Days Paid";
                                row4 = 4;
                                row5 = 5;
                            }
                            dtMax.Rows.Add("");
                            dtMax.Rows.Add("");
                            dtMax.Rows[row4][1] = "Calculated Amt.";
                            dtMax.Rows[row5][1] = "Bonus Salary";

                            // Trailing blank row. With days the block is seven rows, so Rows.Count
                            // - 4 below is the Days Paid row.
                            dtMax.Rows.Add("");
                            // Running totals are added as each month row is processed, not read
                            // back from the cells afterwards.
                            double row4Total = 0, row3Total = 0, row2Total = 0, row5total = 0;
                            for (int k = 0; k < tempDt.Rows.Count; k++)
                            {
                                // The month name from paidin is the column key for everything this
                                // row writes.
                                string month = SylaTec.CommonFunctions.GetMonthYearName(Convert.ToInt32(tempDt.Rows[k]["paidin"]), "MMMM");
                                double total_day = 0, day_paid = 0, monthsBonus = 0, calculatedAmt = 0;
                                if (!objBonusGeneration.PrintDaysPresent)
                                {
                                    tempDt.Rows[k]["day_present"] = tempDt.Rows[k]["day_paid"];
                                }
                                else
                                {
                                    tempDt.Rows[k]["day_present"] = tempDt.Rows[k]["day_present_cal"];
                                }

                                // Both day counts are read only when days are shown; under
                                // WithOutDays they stay 0.
                                if (!objBonusGeneration.WithOutDays)
                                {
                                    total_day = Convert.ToDouble(tempDt.Rows[k]["tot_day"]);
                                    day_paid = Convert.ToDouble(tempDt.Rows[k]["day_present"]);
                                }

                                calculatedAmt = Convert.ToDouble(tempDt.Rows[k]["CalculatedAmt"]);

                               
                                // First estimate with the fixed CalcOnMaximumSalary cap, eligible
                                // when LowerLimit < amount <= UpperLimit. Example: Bonus 8.33 and
                                // a cap of 7000 give 583.1 for an amount of 10000.
                                if (calculatedAmt <= objBonusGeneration.UpperLimit && calculatedAmt > objBonusGeneration.LowerLimit)
                                {
                                    if (calculatedAmt < objBonusGeneration.CalcOnMaximumSalary)
                                    {
                                        monthsBonus = calculatedAmt * objBonusGeneration.Bonus / 100;
                                    }
                                    else
                                    {
                                        monthsBonus = objBonusGeneration.CalcOnMaximumSalary * objBonusGeneration.Bonus / 100;
                                    }
                                }

                                if (!objBonusGeneration.WithOutDays)
                                {
                                    dtMax.Rows[row0][month] = total_day;
                                    dtMax.Rows[row3][month] = day_paid;
                                }

                                dtMax.Rows[row4][month] = calculatedAmt;

                                // The minimum replaces a smaller estimate only for eligible months
                                // with a positive amount; rounding follows RoundOfIndividual.
                                if (objBonusGeneration.MinRs > monthsBonus && calculatedAmt > 0 && calculatedAmt <= objBonusGeneration.UpperLimit && calculatedAmt > objBonusGeneration.LowerLimit)
                                {
                                    // round off only when it's manually selected
                                    if (objBonusGeneration.RoundOfIndividual)
                                    {
                                        dtMax.Rows[row5][month] = SylaTec.CommonFunctions.RoundOff(objBonusGeneration.MinRs);
                                    }
                                    else
                                    {
                                        dtMax.Rows[row5][month] = objBonusGeneration.MinRs;
                                    }
                                }
                                else
                                {
                                    // round off only when it's manually selected
                                    if (objBonusGeneration.RoundOfIndividual)
                                    {
                                        dtMax.Rows[row5][month] = SylaTec.CommonFunctions.RoundOff(monthsBonus);
                                    }
                                    else
                                    {
                                        dtMax.Rows[row5][month] = monthsBonus;
                                    }
                                }

                                // The cell was just written, so this block always runs. It
                                // replaces the estimate with one based on the month's own cap.
                                if (Convert.ToString(dtMax.Rows[row4][month]) != string.Empty)
                                {
                                    double Rows4 = Convert.ToDouble(dtMax.Rows[row4][month]);
                                    double Rows3 = objBonusGeneration.WithOutDays ? 0 : Convert.ToDouble(dtMax.Rows[row3][month]);
                                    double Rows2 = objBonusGeneration.WithOutDays ? 0 : Convert.ToDouble(dtMax.Rows[row0][month]);

                                    // Eligibility is tested on the calculated amount itself, since
                                    // this builder has no separate pay-history figure.
                                    if (Rows4 <= objBonusGeneration.UpperLimit && Rows4 > objBonusGeneration.LowerLimit)
                                    {
                                        double maxSalary = GetMonthMaxSalary(SylaTec.CommonFunctions.GetMnthFromMnthYear(Convert.ToInt32(tempDt.Rows[k]["paidin"])), objBonusGeneration);
                                        if (Rows4 < maxSalary)
                                        {
                                            monthsBonus = Rows4 * objBonusGeneration.Bonus / 100;
                                        }
                                        else
                                        {
                                            monthsBonus = maxSalary * objBonusGeneration.Bonus / 100;
                                        }


                                        // Max salary limit on presented days
                                        double amount = 0;
                                        if (objBonusGeneration.MinRs > monthsBonus)
                                        {
                                            // With MaxSalaryonPresentDay and both day counts
                                            // non-zero, the minimum is prorated. Example: MinRs
                                            // 100, 30 total days and 15 paid gives 50. This
                                            // builder has no zeroing for days paid of 0 or less.
                                            if (objBonusGeneration.MaxSalaryonPresentDay && (Rows3 != 0 && Rows2 != 0))
                                            {
                                                amount = (objBonusGeneration.MinRs / Rows2) * Rows3;
                                            }
                                            else
                                            {
                                                amount = objBonusGeneration.MinRs;
                                            }

                                            // apply round off only when manually selected
                                            if (objBonusGeneration.RoundOfIndividual)
                                            {
                                                dtMax.Rows[row5][month] = SylaTec.CommonFunctions.RoundOff(amount);
                                            }
                                            else
                                            {
                                                dtMax.Rows[row5][month] = amount;
                                            }

                                        }
                                        else
                                        {
                                            // Unlike the minimum branch, the percentage is
                                            // prorated only when the amount is above the month's
                                            // cap. Example: cap 7000, amount 10000, Bonus 10, 30
                                            // total days and 24 paid give 700 / 30 × 24 = 560; an
                                            // amount of 6000 keeps 600.
                                            if (objBonusGeneration.MaxSalaryonPresentDay && Rows4 > maxSalary && (Rows3 != 0 && Rows2 != 0))
                                            {
                                                amount = (monthsBonus / Rows2) * Rows3;
                                            }
                                            else
                                            {
                                                amount = monthsBonus;
                                            }

                                            // apply round off only when manually selected
                                            if (objBonusGeneration.RoundOfIndividual)
                                            {
                                                dtMax.Rows[row5][month] = SylaTec.CommonFunctions.RoundOff(amount);
                                            }
                                            else
                                            {
                                                dtMax.Rows[row5][month] = amount;
                                            }
                                        }

                                        if (objBonusGeneration.UptoBonusAmt)
                                        {
                                            // With UptoBonusAmt, the calculated amount shown
                                            // is capped at the month cap for every eligible month.
                                            dtMax.Rows[row4][month] = (Rows4 < maxSalary) ? Rows4 : maxSalary;
                                        }
                                    }
                                }
                                // reduce lower limit in bonus
                                if (objBonusGeneration.ReduceLowerLimit)
                                {
                                    // Reads CalculatedAmt from the source row, not from the cell
                                    // that UptoBonusAmt may have capped. Example: Bonus 10,
                                    // LowerLimit 3000 and an amount of 5000 give 500 − 300 = 200,
                                    // stored unrounded over any earlier value.
                                    calculatedAmt = Convert.ToDouble(tempDt.Rows[k]["CalculatedAmt"]);

                                    if (calculatedAmt <= objBonusGeneration.UpperLimit && calculatedAmt > objBonusGeneration.LowerLimit)
                                    {
                                        if (calculatedAmt < objBonusGeneration.CalcOnMaximumSalary)
                                        {
                                            monthsBonus = (calculatedAmt * objBonusGeneration.Bonus / 100) - (objBonusGeneration.LowerLimit * objBonusGeneration.Bonus / 100);
                                        }
                                        else
                                        {
                                            monthsBonus = (objBonusGeneration.CalcOnMaximumSalary * objBonusGeneration.Bonus / 100) - (objBonusGeneration.LowerLimit * objBonusGeneration.Bonus / 100);
                                        }
                                        dtMax.Rows[row5][month] = monthsBonus;
                                    }
                                }
                             
                                // Each total takes the cell values after all adjustments for this
                                // row.
                                row4Total += Conversion.Val(string.Concat(dtMax.Rows[row4][month])); 
                                row3Total += Conversion.Val(string.Concat(dtMax.Rows[row3][month])); 
                                row2Total += Conversion.Val(string.Concat(dtMax.Rows[row0][month])); 
                                row5total += Conversion.Val(string.Concat(dtMax.Rows[row5][month]));
                            }
                            dtMax.Rows[row4]["Total"] = row4Total;
                            dtMax.Rows[row3]["Total"] = row3Total;
                            dtMax.Rows[row0]["Total"] = row2Total;
                            dtMax.Rows[row5]["Total"] = row5total;
                            // bonus total rounded to 0 decimal places
                            if (objBonusGeneration.RoundOfFinal)
                            {
                                // RoundOfFinal rounds only the bonus total, after the sums are
                                // written.
                                dtMax.Rows[row5]["Total"] = SylaTec.CommonFunctions.RoundOff(Convert.ToDouble(dtMax.Rows[row5]["Total"]));
                            }
                            // blank values are converted into 0
                            for (int m = 2; m < dtMax.Columns.Count; m++)
                            {
                                for (int l = 2; l < dtMax.Rows.Count - 1; l++)
                                {
                                    if (Convert.ToString(dtMax.Rows[l][dtMax.Columns[m].ColumnName]) == string.Empty)
                                    {
                                        dtMax.Rows[l][dtMax.Columns[m].ColumnName] = 0;// bind 0 in blank cells
                                    }
                                }
                            }

                            // only employees whose days present are greater than the given days are shown
                            if (objBonusGeneration.WithOutDays)
                            {
                                finaldt.Merge(dtMax);
                            }
                            else
                            {
                                // With days, Rows.Count - 4 is the Days Paid row; its total must
                                // exceed DaysPresentGreater for the block to appear in the grid.
                                double checkEMp = Convert.ToDouble(dtMax.Rows[dtMax.Rows.Count - 4]["Total"]);
                                if (checkEMp > objBonusGeneration.DaysPresentGreater)
                                {
                                    finaldt.Merge(dtMax);
                                }
                            }
                            // Positions for reading totals back: name 0, Days Paid 3, Calculated
                            // Amt. 4 and Bonus Salary 5. Without days the salary and bonus rows
                            // shift to 2 and 3.
                            int nameRow = 0, daysRow = 3, salaryRow = 4, bonusRow = 5;

                            objBonus = new DraroTro.BO.Salary.Bonus();

                            objBonus.emp_code = lstemp_code[i];
                            objBonus.emp_t_code = temp_code;
                            objBonus.emp_name = Convert.ToString(dtMax.Rows[nameRow]["Employee Name"]);
                            objBonus.gradeid = grade;
                            objBonus.completed_year = yearcomp;
                            objBonus.desig = desig;
                            objBonus.sex = sex;
                            objBonus.marital_status = mstatus;
                            objBonus.father_name = fname;
                            objBonus.husband_name = hname;
                            if (!objBonusGeneration.WithOutDays)
                            {
                                objBonus.total_days = Microsoft.VisualBasic.Conversion.Val(string.Concat(dtMax.Rows[daysRow]["Total"]));
                            }
                            else
                            {
                                salaryRow -= 2;
                                bonusRow -= 2;
                            }
                            objBonus.total_salary = Microsoft.VisualBasic.Conversion.Val(string.Concat(dtMax.Rows[salaryRow]["Total"]));
                            objBonus.total_bonus = Microsoft.VisualBasic.Conversion.Val(string.Concat(dtMax.Rows[bonusRow]["Total"]));
                            objBonus.advance_bonus = advBonusTotal;
                            // Paid_Date is always the current day, formatted as day/month/year.
                            objBonus.Paid_Date = Convert.ToDateTime(System.DateTime.Now).ToString("dd/MM/yyyy");
                            // As in the first builder, a zero bonus keeps the employee out of the
                            // register and the list unless ReportType is 1.
                            if (objBonus.total_bonus > 0 || ReportType == 1)
                            {
                                SpinePayCommon.BO.PaySlipFilter objPayslip = new SpinePayCommon.BO.PaySlipFilter();

                                objPayslip.EmpCode = lstemp_code[i];
                                lstEmployeeList.Add(objPayslip);

                                lstBonusRegister.Add(objBonus);
                            }
                        }
                    }
                    if (finaldt != null && finaldt.Rows.Count > 0)
                    {
                        // Same grand-total layout and label-matching sums as in the first builder.
                        if (objBonusGeneration.PrintGrandTotal)
                        {
                            finaldt.Rows.Add();
                            finaldt.Rows[finaldt.Rows.Count - 1][0] = "<strong>Grand Total</strong>";
                            finaldt.Rows.Add("");
                            if (!objBonusGeneration.WithOutDays)
                            {
                                finaldt.Rows.Add("");
                                finaldt.Rows.Add("");
                                finaldt.Rows[finaldt.Rows.Count - 3][1] = "No. of Days";
                                finaldt.Rows[finaldt.Rows.Count - 2][1] = "Days Paid";
                            }
                            finaldt.Rows.Add("");
                            finaldt.Rows[finaldt.Rows.Count - 2][1] = "Calculated Amt.";
                            finaldt.Rows[finaldt.Rows.Count - 1][1] = "Bonus Salary";

                            for (int j = 2; j < finaldt.Columns.Count; j++)
                            {
                                if (!objBonusGeneration.WithOutDays)
                                {
                                    finaldt.Rows[finaldt.Rows.Count - 4][j] = finaldt.AsEnumerable().Where(t => t.Field<string>("Employee Name") == "No. of Days").Sum(x => Microsoft.VisualBasic.Conversion.Val(string.Concat(x[finaldt.Columns[j].ColumnName])));
                                    finaldt.Rows[finaldt.Rows.Count - 3][j] = finaldt.AsEnumerable().Where(t => t.Field<string>("Employee Name") == "Days Paid").Sum(x => Microsoft.VisualBasic.Conversion.Val(string.Concat(x[finaldt.Columns[j].ColumnName])));
                                }
                                finaldt.Rows[finaldt.Rows.Count - 2][j] = finaldt.AsEnumerable().Where(t => t.Field<string>("Employee Name") == "Calculated Amt.").Sum(x => Microsoft.VisualBasic.Conversion.Val(string.Concat(x[finaldt.Columns[j].ColumnName])));

                                if (objBonusGeneration.RoundOfIndividual)
                                {
                                    finaldt.Rows[finaldt.Rows.Count - 1][j] = finaldt.AsEnumerable().Where(t => t.Field<string>("Employee Name") == "Bonus Salary").Sum(x => SylaTec.CommonFunctions.RoundOff(Microsoft.VisualBasic.Conversion.Val(string.Concat(x[finaldt.Columns[j].ColumnName]))));
                                }
                                else
                                {
                                    finaldt.Rows[finaldt.Rows.Count - 1][j] = finaldt.AsEnumerable().Where(t => t.Field<string>("Employee Name") == "Bonus Salary").Sum(x => Microsoft.VisualBasic.Conversion.Val(string.Concat(x[finaldt.Columns[j].ColumnName])));
                                }
                            }
                        }
                        // No column renaming follows, because the month columns already carry
                        // names.
                        dtoriginal = finaldt;
                    }
                    else
                    {
                        dtoriginal = null;
                    }
                }
                return dtoriginal;
            }
            catch (Exception ex)
            {
                System.Type type = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Bonus Generation Data .", ex, type, SylaTec.ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }
        /// <summary>
        /// Date: 17.08.2015
        /// Method: GetColumnList
        /// Purpose: to get column list for grid
        /// </summary>
        /// <returns>Return Dictionary of month_year with month and year name</returns>
        public Dictionary<string, string> GetColumnList(DraroTro.BO.Salary.BonusGeneration objBonusGeneration)
        {
            // Keys and values match the grid's captions: the two name fields, one entry per month
            // of the range named with the MMMM format, and Total. Dictionary.Add throws if two
            // months give the same name, and this method has no catch.
            Dictionary<string, string> colList = new Dictionary<string, string>();
            colList.Add("emp_t_code", "Employee Code");
            colList.Add("emp_name", "Employee Name");

            DateTime from = SylaTec.CommonFunctions.GetStartDateOfMonth(objBonusGeneration.frmMnth_year);
            DateTime to = SylaTec.CommonFunctions.GetStartDateOfMonth(objBonusGeneration.toMnth_year);
            // Steps one month at a time from the opening to the closing month, both included.
            for (DateTime date = from; date <= to; date = date.AddMonths(1))
            {
                colList.Add(SylaTec.CommonFunctions.GetMonthYearName(date.Month, date.Year, "MMMM"), SylaTec.CommonFunctions.GetMonthYearName(date.Month, date.Year, "MMMM"));
            }

            colList.Add("Total", "Total");
            return colList;
        }

        public Dictionary<List<string>, List<SpinePayCommon.BO.MacroTemplate>> GetBonusRegisterData(List<DraroTro.BO.Salary.Bonus> lstBonusRegister, DraroTro.BO.Salary.BonusGeneration objBonusGeneration, List<SpinePayCommon.BO.MacroTemplate> lstMacro, int ReportType)
        {
            // Resolves the macros named in lstMacro. @@bonus_paid_employee gets the HTML rows from
            // RowBuilder, and @@emp_code and @@emp_t_code get the first register entry's codes.
            // Unknown names produce no entry. The result has a single entry whose key is an empty
            // list and whose value is the resolved macros; errors are logged and give null.
            try
            {
                Dictionary<System.Collections.Generic.List<string>, System.Collections.Generic.List<SpinePayCommon.BO.MacroTemplate>> retVal = new Dictionary<System.Collections.Generic.List<string>, System.Collections.Generic.List<SpinePayCommon.BO.MacroTemplate>>();
                List<SpinePayCommon.BO.MacroTemplate> lstMacroTemplate = new List<SpinePayCommon.BO.MacroTemplate>();
                List<string> holidayDates = new List<string>();

                //MACROS selection
                List<SpinePayCommon.BO.MacroMaster> lstMacroMaster = new List<SpinePayCommon.BO.MacroMaster>();


                // employee code macros are always available for the ex-gratia report
                if (ReportType == 2)
                {
                    // This adds to the caller's own lstMacro list, and only when no entry of that
                    // name, compared case-insensitively, is already present.
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@emp_code"))
                    {
                        lstMacro.Add(new SpinePayCommon.BO.MacroTemplate { MacroName = "@@emp_code" });
                    }
                    if (!lstMacro.Any(x => Convert.ToString(x.MacroName ?? "").ToLower() == "@@emp_t_code"))
                    {
                        lstMacro.Add(new SpinePayCommon.BO.MacroTemplate { MacroName = "@@emp_t_code" });
                    }
                }

                // Copies the names into MacroMaster objects. The matching below compares trimmed
                // names case-sensitively, unlike the lowercase check above.
                foreach (SpinePayCommon.BO.MacroTemplate objmacro in lstMacro)
                {
                    lstMacroMaster.Add(new SpinePayCommon.BO.MacroMaster { MacroName = objmacro.MacroName });
                }

                if (lstMacroMaster != null)
                {
                    foreach (SpinePayCommon.BO.MacroMaster objMacroMaster in lstMacroMaster)
                    {
                        if (Convert.ToString(objMacroMaster.MacroName ?? "").Trim() == "@@bonus_paid_employee")
                        {
                            lstMacroTemplate.Add(new SpinePayCommon.BO.MacroTemplate { MacroName = objMacroMaster.MacroName, MacroValue = RowBuilder(lstBonusRegister, objBonusGeneration, ReportType) });
                        }
                        if (Convert.ToString(objMacroMaster.MacroName ?? "").Trim() == "@@emp_code")
                        {
                            // First() throws on an empty register, and the catch turns that into a
                            // null result.
                            lstMacroTemplate.Add(new SpinePayCommon.BO.MacroTemplate { MacroName = objMacroMaster.MacroName, MacroValue = lstBonusRegister.First().emp_code });
                        }
                        if (Convert.ToString(objMacroMaster.MacroName ?? "").Trim() == "@@emp_t_code")
                        {
                            lstMacroTemplate.Add(new SpinePayCommon.BO.MacroTemplate { MacroName = objMacroMaster.MacroName, MacroValue = lstBonusRegister.First().emp_t_code });
                        }
                    }
                }
                // holidayDates is never filled, so the key is always an empty list.
                retVal.Add(holidayDates, lstMacroTemplate);
                return retVal;
            }
            catch (Exception ex)
            {
                System.Type type = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("can not fetch Bonus Register of employee Detail.", ex, type, SylaTec.ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }

        /// <summary>
        /// Date: 20.11.2017
        /// Method: RowBuilder
        /// Purpose: Create the dynamic row for print
        /// </summary>
        /// <returns>String of Rows</returns>
        private string RowBuilder(List<DraroTro.BO.Salary.Bonus> lstBonusRegister, DraroTro.BO.Salary.BonusGeneration objBonusGeneration, int ReportType)
        {
            // Builds the HTML rows for the register macro. ReportType 3 emits one table with a
            // title block and 17 numbered columns, including deductions and a grand total row.
            // ReportType 2 emits a separate eight-column form for each employee. Any other type
            // emits only the bare data rows, each with eight cells.
            string Compname = "";
            StringBuilder sb = new StringBuilder();
            DaldeNix.DAL.SalarySlipDB salarySlipDB = new DaldeNix.DAL.SalarySlipDB(mCompanyCode);
            DraroTro.DAL.CompanyDB objCompanyDB = new DraroTro.DAL.CompanyDB(mCompanyCode,this.objSpineUserIdentity);
            // The establishment name is the default company's name when CompId is blank, or the
            // name of the company whose CompId equals the numeric value of CompId. With no match,
            // nothing is written in the name cell.
            List<DraroTro.BO.Company> objCompanyLst = objCompanyDB.GetCompanyAllDataList();
            if (objCompanyLst != null)
            {
                if (string.IsNullOrWhiteSpace(objBonusGeneration.CompId))
                {
                    Compname = Convert.ToString(objCompanyLst.Where(x => x.IsDefault == 1).FirstOrDefault()?.com_name);
                }
                else
                {
                    Compname = Convert.ToString(objCompanyLst.Where(x => x.CompId == Conversion.Val(objBonusGeneration.CompId)).FirstOrDefault()?.com_name);
                }
            }
            if (ReportType == 3) // title rows for bonus register
            {
                // The register table opens with title rows that span all 17 columns and show the
                // closing month of the range by name.
                sb.Append("<table id='tblBonusRegister' class='table m-t-50' style='border: 0px;'>");
                sb.Append("<thead></thead>");
                sb.Append("<tbody>");
                sb.Append("<tr class='text-center'><td colspan='17'><b>Bonus Register</b></td></tr>");
                sb.Append("<tr class='text-center'><td colspan='17'><b>FORM 'C' ( See Rule 4[d] )</b></td></tr>");
                sb.Append("<tr class='text-center'><td colspan='17'>Bonus paid to employee for the accounting year ending on the <span>" + SylaTec.CommonFunctions.GetMonthYearName(objBonusGeneration.toMnth_year, "MMMM") + "</span></td></tr>");
                sb.Append("<tr>");
                sb.Append("<td colspan='2'>Name of Establishment : </td>");
                sb.Append("<td colspan='2'>" + System.Net.WebUtility.HtmlEncode(Compname) + "</td>");
                sb.Append("<td></td>");
                sb.Append("<td></td>");
                sb.Append("<td></td>");
                sb.Append("<td></td>");
                sb.Append("<td colspan='4'>DEDUCTIONS</td>");
                sb.Append("<td></td>");
                sb.Append("<td></td>");
                sb.Append("<td></td>");
                sb.Append("<td></td>");
                sb.Append("<td></td>");
                sb.Append("</tr>");
                sb.Append("<tr>");
                sb.Append("<td>Sr. No.</td>");
                sb.Append("<td style='white-space:nowrap'>Name of the employee</td>");
                sb.Append("<td style='white-space:nowrap'>Father Name / Husband Name</td>");
                sb.Append("<td>Whether completed 15 Years of age at the Accounting Year</td>");
                sb.Append("<td style='white-space:nowrap'>Designation</td>");
                sb.Append("<td>No. of days worked in the year</td>");
                sb.Append("<td>Total salary or wages in respect of accounting year</td>");
                sb.Append("<td>Amount of  Bonus  payable</td>");
                sb.Append("<td>Income Tax  Deduction</td>");
                sb.Append("<td>Puja bonus  customary  bonus paid  during  a/c year</td>");
                sb.Append("<td>Internal   Bonus or   Bonus paid  in advance</td>");
                sb.Append("<td>Ded on account of financial loss/misconduct caused by employee</td>");
                sb.Append("<td>Total Sum Deducted (Col. 9,10,11 & 12)</td>");
                sb.Append("<td>Net Amount payable (Col. 8  minus 13)</td>");
                sb.Append("<td>Amount actually Paid</td>");
                sb.Append("<td>Date on which Paid</td>");
                sb.Append("<td>Signature /thumb impression of the employee</td>");
                sb.Append("</tr>");
                sb.Append("<tr>");
                // A numbering row labels the columns (1) to (17), so every data row and the grand
                // total row must emit exactly seventeen cells to line up. The mso-number-format
                // style asks spreadsheet software to keep these cells as text.
                for (int i = 0; i < 17; i++)
                {
                    sb.Append("<td style='mso-number-format:\\@'>(" + (i + 1) + ")</td>");
                }

                sb.Append("</tr>");
            }
            // Running totals for the grand total row; they are gathered only for ReportType 3.
            double total_days_all = 0, total_salary_all = 0, total_bonus_all = 0, total_Deductiontax_all = 0, total_net_amt_all = 0, total_amt_actual = 0, total_adv = 0;
            for (int i = 0; i < lstBonusRegister.Count; i++)
            {
                // For ReportType 2 every employee gets a new table with its own title block, using
                // the company name stored on that employee's record.
                if (ReportType == 2) // title rows for ex-gratia
                {
                    sb.Append("<table class='table m-t-50' style='border: 0px;'>");
                    sb.Append("<thead></thead>");
                    sb.Append("<tbody>");
                    sb.Append("<tr class='text-center'><td colspan='16'><b>The Payment of Bonus Rules - 1975</b></td></tr>");
                    sb.Append("<tr class='text-center'><td colspan='16'><b>FORM 'C' ( See Rule 4(c) )</b></td></tr>");
                    sb.Append("<tr class='text-center'><td colspan='16'>Bonus/Ex-Gratia paid to employee for the accounting year ending on the <span>" + SylaTec.CommonFunctions.GetMonthYearName(objBonusGeneration.toMnth_year, "MMMM") + "</span></td></tr>");
                    sb.Append("<tr>");
                    sb.Append("<td colspan='2'>Name of Establishment : </td>");
                    sb.Append("<td colspan='2'>" + System.Net.WebUtility.HtmlEncode(lstBonusRegister[i].company_name) + "</td>");
                    sb.Append("<td></td>");
                    sb.Append("<td></td>");
                    sb.Append("<td></td>");
                    sb.Append("<td></td>");
                    sb.Append("</tr>");
                    sb.Append("<tr>");
                    sb.Append("<td>Sr. No.</td>");
                    sb.Append("<td style='white-space:nowrap'>Name of the employee</td>");
                    sb.Append("<td style='white-space:nowrap'>Designation</td>");
                    sb.Append("<td>No. of days worked in the year</td>");
                    sb.Append("<td>Total salary or wages in respect of accounting year</td>");
                    sb.Append("<td>Amount actually Paid</td>");
                    sb.Append("<td>Date on which Paid</td>");
                    sb.Append("<td>Signature /thumb impression of the employee</td>");
                    sb.Append("</tr>");
                    sb.Append("<tr>");
                    for (int j = 0; j < 8; j++)
                    {
                        sb.Append("<td>(" + (j + 1) + ")</td>");
                    }

                    sb.Append("</tr>");
                }
                sb.Append("<tr>");

                // The serial number is the position in the register list, starting at 1.
                sb.Append("<td>" + (i + 1) + "</td>");
                sb.Append("<td style='white-space:nowrap'>");
                // emp_name is appended unencoded because it already holds the encoded, bold name
                // taken from the grid's header row.
                sb.Append(lstBonusRegister[i].emp_name);


                if (ReportType == 2 || ReportType == 3)
                {
                    // Types 2 and 3 show the employee's text code on a new line under the name.
                    sb.Append("<br>" + System.Net.WebUtility.HtmlEncode(lstBonusRegister[i].emp_t_code) ?? "");
                    
                }
                sb.Append("</td>");

                if (ReportType == 3)
                {
                    string Fathername = string.Empty;
                    // A woman marked married gets her husband's name when it is not an empty
                    // string. Otherwise the father's name is used if present, and failing that the
                    // cell stays empty.
                    if (lstBonusRegister[i].husband_name != string.Empty && lstBonusRegister[i].sex == "F" && lstBonusRegister[i].marital_status == "M")
                    {
                        Fathername = lstBonusRegister[i].husband_name;
                    }
                    else if (lstBonusRegister[i].father_name != string.Empty)
                    {
                        Fathername = lstBonusRegister[i].father_name;
                    }
                    sb.Append("<td>" + System.Net.WebUtility.HtmlEncode(Fathername) + "</td>");
                    sb.Append("<td>" + System.Net.WebUtility.HtmlEncode(lstBonusRegister[i].completed_year) + "</td>");
                }
                if (ReportType == 3) // totals for the grand total row
                {
                    total_days_all += lstBonusRegister[i].total_days;
                    total_salary_all += lstBonusRegister[i].total_salary;
                    total_bonus_all += lstBonusRegister[i].total_bonus;
                }

                sb.Append("<td style='white-space:nowrap'>" + System.Net.WebUtility.HtmlEncode(lstBonusRegister[i].desig) + "</td>");
                // Days, total salary and bonus go through the salary slip formatter, with the same
                // fixed arguments for every numeric cell.
                sb.Append("<td style='text-align: right;mso-number-format:\\@;'>" + salarySlipDB.formatData(lstBonusRegister[i].total_days, 11, "", true, 133) + "</td>");
                sb.Append("<td style='text-align: right;mso-number-format:\\@;'>" + salarySlipDB.formatData(lstBonusRegister[i].total_salary, 11, "", true, 133) + "</td>");
                sb.Append("<td style='text-align: right;mso-number-format:\\@;'>" + salarySlipDB.formatData(lstBonusRegister[i].total_bonus, 11, "", true, 133) + "</td>");
                if (ReportType == 3)
                {
                    total_adv += lstBonusRegister[i].advance_bonus;
                    // Holds this row's deductions from columns 9 to 12. Example: bonus 1000 with
                    // tax 0, puja bonus 100, advance 200 and loss 0 gives 300 deducted, 700 in
                    // column 14 and 800 in column 15.
                    total_Deductiontax_all = (lstBonusRegister[i].Income_Tax_Dept + lstBonusRegister[i].Puja_bonus + lstBonusRegister[i].advance_bonus + lstBonusRegister[i].fnf_loss_misconduct); //Total Sum Deducted (Col. 9,10,11 & 12)
                    // total_amt_actual accumulates the column 14 figure and total_net_amt_all the
                    // column 15 figure for the grand total row.
                    total_amt_actual += lstBonusRegister[i].total_bonus - total_Deductiontax_all;
                    total_net_amt_all += lstBonusRegister[i].total_bonus - lstBonusRegister[i].advance_bonus; //Net Amount payable (Col. 8  minus 13)
                    sb.Append("<td style='text-align: right;mso-number-format:\\@;'>" + salarySlipDB.formatData(lstBonusRegister[i].Income_Tax_Dept, 11, "", true, 133) + "</td>");
                    sb.Append("<td style='text-align: right;mso-number-format:\\@;'>" + salarySlipDB.formatData(lstBonusRegister[i].Puja_bonus, 11, "", true, 133) + "</td>");
                    sb.Append("<td style='text-align: right;mso-number-format:\\@;'>" + salarySlipDB.formatData(lstBonusRegister[i].advance_bonus, 11, "", true, 133) + "</td>");
                    sb.Append("<td style='text-align: right;mso-number-format:\\@;'>" + salarySlipDB.formatData(lstBonusRegister[i].fnf_loss_misconduct, 11, "", true, 133) + "</td>");
                    sb.Append("<td style='text-align: right;mso-number-format:\\@;'>");
                    sb.Append(salarySlipDB.formatData(total_Deductiontax_all, 11, "", true, 133));
                    sb.Append("</td>");
                    sb.Append("<td style='text-align: right;mso-number-format:\\@;'>" + salarySlipDB.formatData(lstBonusRegister[i].total_bonus - total_Deductiontax_all, 11, "", true, 133) + "</td>");
                    sb.Append("<td style='text-align: right;mso-number-format:\\@;'>" + salarySlipDB.formatData(lstBonusRegister[i].total_bonus - lstBonusRegister[i].advance_bonus, 11, "", true, 133) + "</td>");
                }
                // The paid date and an empty signature cell close every row, whatever the type.
                sb.Append("<td>" + System.Net.WebUtility.HtmlEncode(lstBonusRegister[i].Paid_Date) + "</td>");
                sb.Append("<td></td>");

                sb.Append("</tr>");

            }

            // grand total row
            if (objBonusGeneration.PrintGrandTotal && ReportType == 3)
            {
                // Seventeen cells: the days, salary and bonus totals go in columns 6 to 8, and the
                // advance total in columns 11 and 13 only when DisplayAdvanceBonus is set and it
                // is positive. The two accumulated amounts go in columns 14 and 15.
                sb.Append("<tr>");
                sb.Append("<td></td>");
                sb.Append("<td><strong>Grand Total</strong></td>");
                sb.Append("<td></td>");
                sb.Append("<td></td>");
                sb.Append("<td></td>");
                sb.Append("<td style='text-align: right;mso-number-format:\\@;'><strong>" + salarySlipDB.formatData(total_days_all, 11, "", true, 133) + "</strong></td>");
                sb.Append("<td style='text-align: right;mso-number-format:\\@;'><strong>" + salarySlipDB.formatData(total_salary_all, 11, "", true, 133) + "</strong></td>");
                sb.Append("<td style='text-align: right;mso-number-format:\\@;'><strong>" + salarySlipDB.formatData(total_bonus_all, 11, "", true, 133) + "</strong></td>");
                sb.Append("<td></td>");
                sb.Append("<td></td>");
                if (objBonusGeneration.DisplayAdvanceBonus && total_adv > 0)
                {
                    sb.Append("<td style='text-align: right;mso-number-format:\\@;'><strong>" + salarySlipDB.formatData(total_adv, 11, "", true, 133) + "</strong></td>");
                }
                else
                {
                    sb.Append("<td></td>");
                }
                sb.Append("<td></td>");
                if (objBonusGeneration.DisplayAdvanceBonus && total_adv > 0)
                {
                    sb.Append("<td style='text-align: right;mso-number-format:\\@;'><strong>" + salarySlipDB.formatData(total_adv, 11, "", true, 133) + "</strong></td>");
                }
                else
                {
                    sb.Append("<td></td>");
                }
                sb.Append("<td style='text-align: right;mso-number-format:\\@;'><strong>" + salarySlipDB.formatData(total_amt_actual, 11, "", true, 133) + "</strong></td>");
                sb.Append("<td style='text-align: right;mso-number-format:\\@;'><strong>" + salarySlipDB.formatData(total_net_amt_all, 11, "", true, 133) + "</strong></td>");
                sb.Append("<td></td>");
                sb.Append("<td></td>");
                sb.Append("</tr>");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Date: 27.12.2017
        /// Method: GetMonthMaxSalary
        /// Purpose: Get the maximum salary for the given month
        /// </summary>
        /// <returns>Double Value</returns>
        private double GetMonthMaxSalary(int mnth, DraroTro.BO.Salary.BonusGeneration objBonusGeneration)
        {
            // Maps a month number to the matching cap, mnth01 to mnth12. Any other number returns
            // 0, which makes every capped bonus for that month 0. Example: 4 returns mnth04.
            double retVal = 0;

            switch (mnth)
            {
                case 1:
                    retVal = objBonusGeneration.mnth01;
                    break;
                case 2:
                    retVal = objBonusGeneration.mnth02;
                    break;
                case 3:
                    retVal = objBonusGeneration.mnth03;
                    break;
                case 4:
                    retVal = objBonusGeneration.mnth04;
                    break;
                case 5:
                    retVal = objBonusGeneration.mnth05;
                    break;
                case 6:
                    retVal = objBonusGeneration.mnth06;
                    break;
                case 7:
                    retVal = objBonusGeneration.mnth07;
                    break;
                case 8:
                    retVal = objBonusGeneration.mnth08;
                    break;
                case 9:
                    retVal = objBonusGeneration.mnth09;
                    break;
                case 10:
                    retVal = objBonusGeneration.mnth10;
                    break;
                case 11:
                    retVal = objBonusGeneration.mnth11;
                    break;
                case 12:
                    retVal = objBonusGeneration.mnth12;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// This function is used to save the bonus 
        /// </summary>
        /// <param name="lstBonusRegister"></param>
        /// <param name="mnth_year"></param>
        /// <param name="col_code"></param>
        /// <returns></returns>
        public string SaveBonus(List<DraroTro.BO.Salary.Bonus> lstBonusRegister, int mnth_year, string col_code)
        {
            try
            {
                // Starts at -1, so a null or empty register skips the loop and the method returns
                // the save error text.
                int iRetVal = -1;
                string ErrorMsg = "";
                DaldeNix.DAL.SalaryProcessDB salaryProcessDB = new DaldeNix.DAL.SalaryProcessDB(mCompanyCode);
                Dictionary<string, object> updColCode = null;

                // This local, built with the variable pay type, hides the field of the same name.
                DaldeNix.DAL.SalaryStructureDB objSalaryStructureDB = new DaldeNix.DAL.SalaryStructureDB(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.VARIABLE, objSpineUserIdentity);

                if (lstBonusRegister != null && lstBonusRegister.Count > 0)
                {
                    foreach (DraroTro.BO.Salary.Bonus objBonus in lstBonusRegister)
                    {
                        // One column-value pair per employee: col_code names the salary column,
                        // and the value is that employee's total bonus for mnth_year.
                        updColCode = new Dictionary<string, object>();
                        updColCode.Add(col_code, objBonus.total_bonus);

                        iRetVal = objSalaryStructureDB.Save(updColCode, mnth_year, objBonus.emp_code, "", 0, 0);

                        // Stops at the first negative result; entries saved before it are not
                        // undone here.
                        if (iRetVal < 0)
                            break;
                    }
                }

                // An empty string signals success; otherwise the save error text from the
                // resources is returned.
                if (iRetVal >= 0)
                {
                    return "";
                }
                else
                {
                    if (ErrorMsg == string.Empty)
                    {
                        return SylaTec.Properties.Resources.SaveError;
                    }
                    else
                    {
                        return ErrorMsg;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Type type = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Can not Save Bonus Amount", ex, type, SylaTec.ExceptionHandler.ExceptionType.BLL);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        /// <summary>
        /// Getting the Not Processed month year for the particular company.
        /// </summary>
        /// <returns>List MonthYear</returns>
        public List<int> GetMonthYear()
        {
            try
            {
                // A new data object replaces the field on each call. Errors are logged and return
                // null rather than an empty list.
                objSalaryProcessDB = new DaldeNix.DAL.SalaryProcessDB(mCompanyCode);
                return objSalaryProcessDB.GetNotProcessMonthYear();
            }
            catch (Exception ex)
            {
                System.Type type = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Month Year list.", ex, type, SylaTec.ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }

        /// <summary>
        /// Getting the Not Processed employee codes for the given month year
        /// </summary>
        /// <returns></returns>
        public List<int> GetNotProcessEmpcode(int mnth_year)
        {
            try
            {
                // Same pattern as GetMonthYear, for the employees of one month-year code.
                objSalaryProcessDB = new DaldeNix.DAL.SalaryProcessDB(mCompanyCode);
                return objSalaryProcessDB.GetNotProcessEmpcode(mnth_year);
            }
            catch (Exception ex)
            {
                System.Type type = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch employee code list.", ex, type, SylaTec.ExceptionHandler.ExceptionType.BLL);
                return null;
            }
        }

        /// <summary>
        /// This function is used to validate all filter values before accessing the bonus Data
        /// </summary>
        /// <param name="sp">Fp Spread</param>
        /// <param name="objBonusGeneration">Object contains the value of bonus generation</param>
        /// <param name="ErrorMsg">Error Message </param>
        /// <returns>Return the flag 
        /// True-if All filter Value is valid
        /// False-if any filter value is In-Valid </returns>
        public bool ValidateData(FarPoint.Mvc.Spread.FpSpread sp, DraroTro.BO.Salary.BonusGeneration objBonusGeneration, ref string ErrorMsg)
        {
            try
            {
                // Checks run in a fixed order and stop at the first failure, whose field caption
                // is put before the validator's message. UpperLimit, CalcOnMaximumSalary and Bonus
                // use a different validator setting from the other numbers. The twelve monthly
                // caps are checked January to December.
                bool blnRetVal = true;
                // Built with the report pay type and used only to check a CalculateOn formula
                // against the spread.
                DaldeNix.BLL.SalaryStructureManager objSalaryStructureManager = new SalaryStructureManager(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.REPORT, objSpineUserIdentity);
                // the upper and lower limits can be 0
                if (!SylaTec.Validate.InputDouble(objBonusGeneration.UpperLimit, ref ErrorMsg, true, true, 1))
                {
                    blnRetVal = false;
                    ErrorMsg = "Upper Limit" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.LowerLimit, ref ErrorMsg, false, true, 0))
                {
                    blnRetVal = false;
                    ErrorMsg = "Lower Limit" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.CalcOnMaximumSalary, ref ErrorMsg, true, true, 1))
                {
                    blnRetVal = false;
                    ErrorMsg = "Calc On Maximum Salary" + ErrorMsg;
                }
                else if (objBonusGeneration.LowerLimit > objBonusGeneration.UpperLimit)
                {
                    // The ordering test runs only after both limits have passed their own checks.
                    // Example: a lower limit of 21000 with an upper limit of 10000 fails here.
                    blnRetVal = false;
                    ErrorMsg = "UpperLimit cannot be less than LowerLimit.";
                }
                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.Bonus, ref ErrorMsg, true, true, 1, 100))
                {
                    blnRetVal = false;
                    ErrorMsg = "Bonus % " + ErrorMsg;
                }

                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.MinRs, ref ErrorMsg, false, true, 0))
                {
                    blnRetVal = false;
                    ErrorMsg = "Minimum Rs." + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.DaysPresentGreater, ref ErrorMsg, false, true, 0))
                {
                    blnRetVal = false;
                    ErrorMsg = "Days Present Greater" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.mnth01, ref ErrorMsg, false, true, 0))
                {
                    blnRetVal = false;
                    ErrorMsg = "Jan" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.mnth02, ref ErrorMsg, false, true, 0))
                {
                    blnRetVal = false;
                    ErrorMsg = "Feb" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.mnth03, ref ErrorMsg, false, true, 0))
                {
                    blnRetVal = false;
                    ErrorMsg = "Mar" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.mnth04, ref ErrorMsg, false, true, 0))
                {
                    blnRetVal = false;
                    ErrorMsg = "April" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.mnth05, ref ErrorMsg, false, true, 0))
                {
                    blnRetVal = false;
                    ErrorMsg = "May" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.mnth06, ref ErrorMsg, false, true, 0))
                {
                    blnRetVal = false;
                    ErrorMsg = "June" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.mnth07, ref ErrorMsg, false, true, 0))
                {
                    blnRetVal = false;
                    ErrorMsg = "July" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.mnth08, ref ErrorMsg, false, true, 0))
                {
                    blnRetVal = false;
                    ErrorMsg = "Aug" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.mnth09, ref ErrorMsg, false, true, 0))
                {
                    blnRetVal = false;
                    ErrorMsg = "Sept" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.mnth10, ref ErrorMsg, false, true, 0))
                {
                    blnRetVal = false;
                    ErrorMsg = "Oct" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.mnth11, ref ErrorMsg, false, true, 0))
                {
                    blnRetVal = false;
                    ErrorMsg = "Nov" + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputDouble(objBonusGeneration.mnth12, ref ErrorMsg, false, true, 0))
                {
                    blnRetVal = false;
                    ErrorMsg = "Dec" + ErrorMsg;
                }

                // CalculateOn is examined only when every numeric field has passed.
                if (blnRetVal)
                {
                    if (!SylaTec.Validate.InputString(objBonusGeneration.CalculateOn, ref ErrorMsg, true, false))
                    {
                        blnRetVal = false;
                        ErrorMsg = "Calculate On" + ErrorMsg;
                    }

                    // The numeric or formula check runs even if the string check failed, and a
                    // later failure message replaces the earlier one.
                    string calcOn = objBonusGeneration.CalculateOn;
                    try
                    {
                        if (!SylaTec.Validate.InputDouble(Convert.ToDouble(calcOn), ref ErrorMsg, false, true, SylaTec.SpreadFunctions.MinAmountLimit, SylaTec.SpreadFunctions.MaxAmountLimit))
                        {
                            blnRetVal = false;
                            ErrorMsg = "Calculate.On " + ErrorMsg;
                        }
                    }
                    catch(Exception)
                    {
                        try
                        {
                            // IsValidFormula receives the formula by reference and checks it as if
                            // it were placed in cell a1. Whatever text it leaves in calcOn is
                            // stored back into CalculateOn below, so the caller's object can
                            // change even when validation fails.
                            if (!objSalaryStructureManager.IsValidFormula(sp, "a1", ref calcOn, ref ErrorMsg))
                            {
                                blnRetVal = false;
                                ErrorMsg = "Calculate.On formula is not valid. " + ErrorMsg;
                            }
                        }
                        catch(Exception)
                        {
                            blnRetVal = false;
                            ErrorMsg = "Calculate.On formula is not valid";
                        }
                    }

                    objBonusGeneration.CalculateOn = calcOn;
                }

                return blnRetVal;
            }
            catch (Exception ex)
            {
                System.Type type = System.Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Validation failed for bonus generation.", ex, type, SylaTec.ExceptionHandler.ExceptionType.BLL);
                // On an unexpected error the message is replaced outright and false is returned.
                ErrorMsg = " failed to validate!";
                return false;
            }
        }
        #endregion
    }
}
