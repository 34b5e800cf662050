/*
 * Part of the tax projection manager. It imports per-employee TDS rates from a tab- or
 * comma-separated file: the header is read first to fix the column order, then each row is
 * validated and saved, and AddLog writes a user log entry for each saved row. Import errors come
 * back as a string rather than being thrown, and the import stops at the first one. The file also
 * builds an HTML table of loan perquisite interest per loan, lists month-year codes for a
 * projection range, and formats numbers. These methods use state shared with the rest of the
 * class, such as ErrorMsg, mCompanyCode and objSpineUserIdentity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SpinePayCommon.BO;
using DaldeNix.DAL.Tax;
using DraroTro.BO;
using SylaTec;

using System.IO;

using System.Data;
using SpinePayCommon.BLL;
using DraroTro.BLL;
using SpinePayCommon.DAL;
using DraroTro.DAL;
using SylaTec.Properties;
using DraroTro.BO.Loan;
using DraroTro.BLL.Loan;

namespace DaldeNix.BLL.Tax
{
    public partial class TaxProjectionManager
    {
        /// <summary>
        /// Public, static and not readonly, so any code can reassign it for every instance.
        /// </summary>
        public static string MODULENAME = "TaxProjection";

        /// <summary>
        /// Returns the first validation or save error as a string. Rows are only processed while
        /// ErrorMsg equals the empty string, so a file whose rows all save returns an empty string.
        /// Each row is saved on its own, so rows before a failing one stay saved.
        /// </summary>
        public string ImportTDSRateData(string FileWithPath)
        {
            // Used as the zero-based column index within the current row, so headers[errorLine]
            // gives the field of each cell; reset to 0 for every row.
            int errorLine = 0;
            int lineCounter = 0;
            // Holds the header cell of the cell being processed, so the catch block can name the
            // column where a failure happened.
            string columnName = "";
            try
            {
                bool flag = true;
                List<string> headers = new List<string>();
                // Maps field names to type names; Add throws on a repeated header such as two
                // 'Code' columns, and that exception is handled by the catch block.
                Dictionary<string, string> dicType = new Dictionary<string, string>();
                PageField field = new PageField();
                EmployeeManager objempmgr = new EmployeeManager(objSpineUserIdentity);
                string actionStatus = string.Empty;              

                // The accepted columns: the header must contain each caption and nothing else.
                List<PageField> cols = new List<PageField>()
                        {                                
                            new PageField(){ FieldName="emp_t_code", FieldCaption="Code",TabName="empinfo", objFieldType=new FieldType(){UserDisplayName="Text",FieldTypeName="System.String"},FieldSize="10"},
                            new PageField(){ FieldName="tdsRate", FieldCaption="TDS Rate",TabName="", objFieldType=new FieldType(){UserDisplayName="Number",FieldTypeName="System.Double"}}                            
                         };
                // The captions 'Code' and 'TDS Rate', used to name the columns in user-facing
                // messages.
                var empcodename = cols.Where(a => a.FieldName == "emp_t_code".ToLower()).FirstOrDefault().FieldCaption;
                var tds = cols.Where(a => a.FieldName.ToLower() == "tdsRate".ToLower()).FirstOrDefault().FieldCaption;
                using (StreamReader sr = new StreamReader(FileWithPath))
                {
                    char splitchar = new char();
                    // Any path containing '.txt', not only one ending in it, is read as
                    // tab-separated; for example rates.txt.csv splits on tabs.
                    if (FileWithPath.Contains(".txt"))
                        splitchar = '\t';
                    else
                        splitchar = ',';

                    // An empty or missing first line skips all work, and ErrorMsg is returned as
                    // it was on entry.
                    string s = sr.ReadLine();
                    if (!string.IsNullOrEmpty(s))
                    {
                        lineCounter++;
                        string[] columnArray = s.Split(splitchar);
                        string[] headerArray = columnArray;
                        foreach (PageField cName in cols)
                        {
                            // Header cells are lowered and trimmed while captions are only
                            // lowered, so ' tds rate ' matches 'TDS Rate'.
                            if (!(headerArray.Where(a => a.ToLower().Trim() == cName.FieldCaption.ToLower()).Count() > 0))
                            {
                                this.ErrorMsg = "'" + cName.FieldCaption + "' column is not present. Please refer the name in given table.";
                                flag = false;
                                break;
                            }
                        }
                        if (flag)
                        {
                            // This second pass rejects any extra column and records the field name
                            // for each header position, which fixes the order in which data cells
                            // are read.
                            foreach (string data in columnArray)
                            {
                                field = cols.Where(a => a.FieldCaption.ToLower().Trim() == data.ToLower().Trim()).FirstOrDefault();
                                if (field != null)
                                {
                                    headers.Add(field.FieldName);
                                    dicType.Add(field.FieldName, field.objFieldType.FieldTypeName);
                                }
                                else
                                {
                                    flag = false;
                                    this.ErrorMsg = "Column '" + data + "' is an invalid column. Please refer the name in given table.";
                                    break;
                                }
                            }
                            if (flag)
                            {
                                // A header with no data rows saves nothing and returns ErrorMsg.
                                if (!sr.EndOfStream)
                                {
                                      decimal oldTDSRate = 0;        
                                    Employee objEmployee = new Employee();
                                    // One data access object is created for the whole file and
                                    // reused for every row's save.
                                    DaldeNix.DAL.Tax.TaxProjectionDB objdb = new DaldeNix.DAL.Tax.TaxProjectionDB(this.mCompanyCode, this.objSpineUserIdentity);
                                    while (!sr.EndOfStream)
                                    {
                                        // Per-row state is reset so a rate or validity flag from
                                        // the previous row cannot carry into this one; objEmployee
                                        // is not reset but is replaced when the code cell is
                                        // looked up.
                                        oldTDSRate = 0;
                                        decimal? rowTDSRate = null;
                                        bool isValid = true;
                                        lineCounter++;
                                        s = sr.ReadLine();
                                        columnArray = s.Split(splitchar);
                                        errorLine = 0;
                                      

                                        // The inner breaks leave only the cell loop, so an error
                                        // they set ends the import here on the next pass.
                                        if (this.ErrorMsg != "")
                                        {
                                            break;
                                        }
                                        else if (columnArray.Length > 1 && columnArray.Any(a => !a.Trim().Equals("")))
                                        {
                                            // Rows reach this point only when they split into more
                                            // than one cell and at least one cell is non-blank;
                                            // blank lines and lines without a separator are
                                            // skipped but still counted.
                                            if (columnArray.Length < (cols.Count()-1))
                                            {
                                                ErrorMsg = string.Format("Record missing at line no. {0}.", lineCounter);
                                                isValid = false;
                                                break;
                                            }
                                            else
                                            {
                                                // Cells are matched to fields by position through
                                                // headers, so a file may list TDS Rate before Code.
                                                foreach (string data in columnArray)
                                                {
                                                    columnName = headerArray[errorLine];                                                   
                                                    if (headers[errorLine].ToLower() == "emp_t_code".ToLower())
                                                    {
                                                        if (data.Trim() != "")
                                                        {
                                                            // The trimmed code is looked up; a null result
                                                            // rejects the row as an incorrect code.
                                                            objEmployee = objempmgr.GetItem(data.Trim());
                                                            if (objEmployee != null)
                                                            {
                                                                // Kept only to report the previous rate in the log
                                                                // message; a missing rate counts as 0.
                                                                oldTDSRate = objEmployee.TDSRate ?? 0;
                                                                string msgText = string.Empty;
                                                                // All four conditions must hold to reject the row: a
                                                                // non-blank Pan_no_new other than 'PANNOTAVBL'
                                                                // (compared in upper case), IsProfessional equal to
                                                                // 'N' and IsAdharPanLink equal to 1.
                                                                if (!string.IsNullOrWhiteSpace(objEmployee.Pan_no_new) && objEmployee.Pan_no_new.ToUpper() != "PANNOTAVBL"
                                                                    && objEmployee.IsProfessional == "N" && objEmployee.IsAdharPanLink == 1)
                                                                {
                                                                    msgText = "Is Aadhar Pan Card Link Flag is ticked or Professional flag is not assigned";
                                                                    ErrorMsg = string.Format("{0}:{1} restricted due to {2} at line no. {3}.", empcodename,
                                                                    objEmployee.emp_t_code, msgText, lineCounter);
                                                                    isValid = false;
                                                                    break;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                ErrorMsg = string.Format("{0} is incorrect at line no. {1}.", empcodename, lineCounter);
                                                                isValid = false;
                                                                break;
                                                            }



                                                        }
                                                        else
                                                        {

                                                            ErrorMsg = string.Format("{0} is missing at line no. {1}.", empcodename, lineCounter);
                                                            isValid = false;
                                                            break;
                                                        }
                                                    }
                                                    else if (headers[errorLine].ToLower() == "tdsRate".ToLower())
                                                    {
                                                        if (!string.IsNullOrWhiteSpace(data.Trim()))
                                                        {
                                                            decimal tdsRate = 0;
                                                            decimal value = 0;
                                                            // Text that does not parse is not rejected here:
                                                            // TryParse leaves 0, which then goes to validation.
                                                            // For example '12.5' becomes 12.5 and 'abc' becomes
                                                            // 0.
                                                            decimal.TryParse(data.Trim(), out value);
                                                            tdsRate = value;
                                                            
                                                            // Validate.InputDecimal writes its message into
                                                            // ErrorMsg through ref. The message is copied first
                                                            // because the next lines overwrite ErrorMsg with it,
                                                            // wrapped with the caption, the raw value and the
                                                            // line number.
                                                            if (!Validate.InputDecimal(tdsRate, ref ErrorMsg, false, true, 0, 99))
                                                            {
                                                                string msgerr = ErrorMsg;
                                                                isValid = false;
                                                                ErrorMsg = string.Format("{0}: {1} {2} at line no. {3}.", tds, data.Trim(), msgerr, lineCounter);
                                                                break;
                                                            }
                                                            // Held aside rather than written to objEmployee at
                                                            // once; the save applies it after the cell loop.
                                                            rowTDSRate = tdsRate;
                                                        }
                                                        else
                                                        {
                                                            ErrorMsg = string.Format("'{0} is missing at line no. {1}.", tds, lineCounter);
                                                            isValid = false;
                                                            break;                                                        
                                                        }
                                                    }

                                                    // Advances the column index only for cells that
                                                    // passed, since every failing branch breaks before
                                                    // it.
                                                    errorLine++;
                                                }
                                                // The save reuses objEmployee from the code column.
                                                // The row's rate is applied after all fields are
                                                // read, so the column order does not matter.
                                                if (objEmployee != null && isValid)
                                                {
                                                    if (rowTDSRate.HasValue)
                                                        objEmployee.TDSRate = rowTDSRate;
                                                    // Saves the rate by emp_code. TDSRate.Value is read
                                                    // here, so a rate must come from this row or already
                                                    // be on the employee.
                                                    int nrows = objdb.Save(objEmployee.emp_code, objEmployee.TDSRate.Value);
                                                    if (nrows >= 1)
                                                    {
                                                        // Example: an old rate of 10 and a new rate of 12.5
                                                        // for code E001 give 'TDS Rate has been changed from
                                                        // 10 to 12.5 for Code: E001.'
                                                        actionStatus = string.Format("{0} has been changed from {1} to {2} for {3}: {4}.", tds, oldTDSRate, objEmployee.TDSRate, empcodename,
                                                            objEmployee.emp_t_code);
                                                        AddLog(actionStatus);
                                                    }
                                                    else
                                                    {
                                                        // This break leaves the row loop directly; rows
                                                        // already saved are not rolled back.
                                                        ErrorMsg = string.Format("Record not saved at line no {0}.", lineCounter);
                                                        break;
                                                    }
                                                }



                                            }

                                        }

                                    }
                                }
                            }
                        }
                    }
                    // Success and validation failure both return here, and the caller can tell
                    // them apart only by the string.
                    return ErrorMsg;
                }

            }

            catch (Exception ex)
            {
                Type objtype = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(Resources.ImportFailed, ex, objtype, ExceptionHandler.ExceptionType.SpinpayLog);
                // The exception is logged and not rethrown. The file path is removed from its
                // message, and the line counter and last column name locate the failure.
                return string.Format("Error: Line no. {0} column name {1}, {2}", lineCounter, columnName, ex.Message?.Replace(FileWithPath, ""));
            }
        }
 

        /// <summary>
        /// Writes one user log entry for the tax projection page and returns true when
        /// UserLogManager.Save returns an empty string. The import passes its whole change sentence
        /// as pPeriod, so Remarks reads as the module id, then ' record edited for period ', then
        /// that sentence.
        /// </summary>
        private bool AddLog(string pPeriod)
        {
            UserPageDB objuserpagedb = new UserPageDB(mCompanyCode);
            //drawing the log and adding it.
            UserLog objlog = new UserLog();
            objlog.UserId = objSpineUserIdentity.UserId;
            objlog.EntryTime = System.DateTime.Now;
            objlog.ModuleId = objuserpagedb.GetPageHeader("taxprojection");
            objlog.ActionId = 7;
            objlog.Remarks = objlog.ModuleId + " record edited for period " + pPeriod;

            UserLogManager objlogmgr = new UserLogManager(objSpineUserIdentity);
            string log = objlogmgr.Save(objlog);
            if (log == string.Empty)
                return true;
            else
                return false;
        }

        #region Loan perk notes

        /// <summary>
        /// Returns the HTML of one table for each loan whose perquisite interest is positive,
        /// joined together. The result is an empty string when the list is null or empty, or when
        /// no loan has a positive difference.
        /// </summary>
        public string getLoanPerkNotes(int emp_code, int fromMnthYear, int toMnthYear)
        {

            LoanPerkSummaryManager objloan = null;
            // When genrateTaxforHRMS is set, the constructor that also takes provider and dbType
            // is used; otherwise only the user identity is passed.
            if (genrateTaxforHRMS)
            {
                objloan = new LoanPerkSummaryManager(provider, objSpineUserIdentity, dbType);
            }
            else
                objloan = new LoanPerkSummaryManager(objSpineUserIdentity);

            List<LoanPerkSummary> objloanmaster = objloan.GetList(emp_code, fromMnthYear, toMnthYear, 0);
            List<int> iList = new List<int>();
            StringBuilder sb = new StringBuilder();

            if (objloanmaster != null && objloanmaster.Count > 0)
            {
                // Each distinct Loan_no gets its own totals and its own table.
                iList = objloanmaster.Select(x => x.Loan_no).Distinct().ToList();
                foreach (int LoanNo in iList)
                {
                    // Ordering by projtype first puts the projtype 0 rows before the others, with
                    // each group ordered by month.
                    List<LoanPerkSummary> o_LoanPerk = objloanmaster.Where(x => x.Loan_no == LoanNo).OrderBy(x => x.projtype).ThenBy(x => x.mnth_year).ToList();
                    // Rows with projtype 0 are summed into the IT total and all other projtypes
                    // into the Act total, each rounded to two places before the subtraction.
                    double IT_IntAmt = CommonFunctions.RoundOff(o_LoanPerk.Where(x => x.projtype == 0).Sum(x => x.intamt), 2);
                    double Act_IntAmt = CommonFunctions.RoundOff(o_LoanPerk.Where(x => x.projtype != 0).Sum(x => x.intamt), 2);
                    // The difference is floored at zero: IT 1200.50 and Act 800.25 give 400.25,
                    // while an Act of 1300 gives 0 and that loan gets no table.
                    double PerkInt = IT_IntAmt - Act_IntAmt > 0 ? IT_IntAmt - Act_IntAmt : 0;
                    if (PerkInt > 0)
                    {
                        sb.Append(@"<table class='table compact nowrap dataTable tblLoanPerkNotes' >");
                        sb.AppendLine("	<tr>");
                        sb.AppendFormat("		<th class='headerRow'>{0}</th>\n", "Loan No.");
                        sb.AppendFormat("		<th class='headerRow'>{0}</th>\n", "Month Year");
                        sb.AppendFormat("		<th class='headerRow'>{0}</th>\n", "Particular");
                        sb.AppendFormat("		<th class='text-right headerRow'>{0}</th>\n", "Balance Amount");
                        sb.AppendFormat("		<th class='text-right headerRow'>{0}</th>\n", "Int.Days");
                        sb.AppendFormat("		<th class='text-right headerRow'>{0}</th>\n", "Int.Rate.%");
                        sb.AppendFormat("		<th class='text-right headerRow'>{0}</th>\n", "IT.Int");
                        sb.AppendFormat("		<th class='text-right headerRow'>{0}</th>\n", "Act.Int");
                        sb.AppendFormat("		<th class='text-right headerRow'>{0}</th>\n", "Perk.Int Amount");
                        sb.AppendLine("	</tr>");
                        sb.AppendLine("	<tbody>");

                        foreach (LoanPerkSummary v_row in o_LoanPerk)
                        {
                            sb.AppendLine("	<tr>");
                            sb.AppendFormat("		<td >{0}</td>\n", v_row.Loan_no);
                            // A mnth_year of 0 or less prints '0' instead of a month name.
                            sb.AppendFormat("		<td >{0}</td>\n", v_row.mnth_year > 0 ? CommonFunctions.GetMonthYearName(v_row.mnth_year, "MMM") : "0");
                            sb.AppendFormat("		<td >{0}</td>\n", v_row.projTypeDesc);
                            sb.AppendFormat("		<td class='text-right'>{0}</td>\n", CommonFunctions.RoundOff(v_row.balamt, 2));
                            sb.AppendFormat("		<td class='text-right'>{0}</td>\n", v_row.intdays);
                            sb.AppendFormat("		<td class='text-right'>{0}</td>\n", CommonFunctions.RoundOff(v_row.intper, 2));
                            // Each row's interest goes into exactly one of the IT.Int and Act.Int
                            // columns, leaving the other empty; the perk cell stays empty until
                            // the total row.
                            if (v_row.projtype == 0)
                            {
                                sb.AppendFormat("		<td class='text-right'>{0}</td>\n", CommonFunctions.RoundOff(v_row.intamt, 2));
                                sb.AppendFormat("		<td class='text-right'></td>\n");
                            }
                            else
                            {
                                sb.AppendFormat("		<td class='text-right'></td>\n");
                                sb.AppendFormat("		<td class='text-right'>{0}</td>\n", CommonFunctions.RoundOff(v_row.intamt, 2));
                            }
                            sb.AppendFormat("		<td class='text-right'></td>\n");
                            sb.AppendLine("	</tr>");
                        }
                        // In the total row, the label cell and five empty cells keep the three
                        // totals aligned under IT.Int, Act.Int and Perk.Int Amount.
                        sb.AppendLine("	<tr>");
                        sb.AppendFormat("		<td >{0}</td>\n", "<b>Total</b>");
                        sb.AppendFormat("		<td >{0}</td>\n", string.Empty);
                        sb.AppendFormat("		<td >{0}</td>\n", string.Empty);
                        sb.AppendFormat("		<td >{0}</td>\n", string.Empty);
                        sb.AppendFormat("		<td >{0}</td>\n", string.Empty);
                        sb.AppendFormat("		<td >{0}</td>\n", string.Empty);
                        sb.AppendFormat("		<td class='text-right'>{0}</td>\n", CommonFunctions.RoundOff(IT_IntAmt, 2));
                        sb.AppendFormat("		<td class='text-right'>{0}</td>\n", CommonFunctions.RoundOff(Act_IntAmt, 2));
                        sb.AppendFormat("		<td class='text-right'>{0}</td>\n", CommonFunctions.RoundOff(PerkInt, 2));

                        sb.AppendLine("	</tr>");
                        sb.AppendLine("	</tbody>");
                        sb.AppendLine("	</table>");
                        sb.AppendLine("");
                    }
                }
            }
            return sb.ToString();
        }
        #endregion

        #region Previous Job Changes
        /// <summary>
        /// Lists one month-year code per month, from the month of FromPeriod through the month of
        /// ToPeriod. The list is empty when either period is not positive or when the start falls
        /// after the end.
        /// </summary>
        private List<int> ProjectedMonth(int FromPeriod, int ToPeriod, int ProcessedMonths, int? previousJobMonths = 0)
        {
            try
            {
                int mnthYear = 0;
                List<int> mnthYearList = new List<int>();
                if (FromPeriod > 0 && ToPeriod > 0)
                {
                    DateTime startDate = CommonFunctions.GetStartDateOfMonth(FromPeriod);
                    DateTime endDate = CommonFunctions.GetLastDateOfMonth(ToPeriod);
                    // Only when ProcessedMonths is 0 does the start move forward by
                    // previousJobMonths. For example, a twelve-month range with previousJobMonths
                    // 3 yields nine codes starting at the fourth month. An explicit null leaves
                    // the start unchanged.
                    if (ProcessedMonths == 0 && previousJobMonths != null)
                    {
                        startDate = startDate.AddMonths(previousJobMonths.Value);
                    }
                    // Steps one month at a time from the start and compares against the last date
                    // of the end month, so the end month is included.
                    for (DateTime d = startDate.Date; d <= endDate; d = d.AddMonths(1))
                    {
                        mnthYear = CommonFunctions.MonthYear(d.Year, d.Month);
                        mnthYearList.Add(mnthYear);
                    }
                }
                return mnthYearList;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion


        #region Common Functions
        /// <summary>
        /// Convert value from double type to string
        /// </summary>
        /// <param name="value"></param>
        /// <param name="printZero"></param>
        /// <returns></returns>
        string formatNumber(double value, bool printZero = false, bool printDecimal = true)
        {
            // Zero gives an empty string unless printZero is set; any other value, including a
            // negative one, is formatted.
            string result = string.Empty;
            // 'n' uses the current culture's group separator and its default number of decimals,
            // so 1234.56 gives '1,234.56' under en-US; 'n0' rounds to a whole number, giving
            // '1,235'.
            string format = "{0:n}";
            if (!printDecimal)
                format = "{0:n0}";
            if (value != (double)0)
            {
                result = string.Format(format, value);
            }
            else if (printZero)
            {
                result = string.Format(format, value);
            }
            return result;
        }
        #endregion
    }
}
