/*
 * Fills an Excel XML spreadsheet template with payroll data and saves the result under a download
 * folder. GenerateFile loads the template and lifts out the block of template rows whose cells
 * hold "@@" macros. It passes the macros it found to GetCommonData, which returns by ref the
 * employee, salary, structure, attendance, company, sponsor, currency and bank data. It then
 * replaces macros in the remaining fixed cells with company or sponsor values, inserts one filled
 * copy of the lifted rows per employee where the block stood, and raises each table's declared row
 * count. For a WPS cover page it also totals an amount, builds the file name and fills the
 * caller's macro dictionary before writing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.BO.Helpers;
using SpinePayCommon.BLL;
using SpineDBHelper;
using DraroTro.BO;
using DraroTro.BO.Attend;
using DraroTro.BO.Salary;

namespace DaldeNix.BLL.ReportWriter
{
    public partial class XLBuilderManager
    {
        /// <summary>
        /// Returns true once the file is written. Returns false with msg set when no data is found,
        /// and false when an unhandled step throws. fileName, totAmount, totAmountInWords, sponsor
        /// and recordCount are passed back by ref. fileName is only assigned here when
        /// includeWPSCoverPage is true; otherwise the caller's value names the output. downPath is
        /// joined to fileName by plain string concatenation, so it needs a trailing path separator.
        /// </summary>
        public bool GenerateFile(SpinePayCommon.BO.Helpers.XLBuilder objXLBuilder, string tempPath, string downPath, ref string msg, ref string fileName, ref double totAmount,
            ref string totAmountInWords, ref Sponsor sponsor, ref int recordCount)
        {
            try
            {
                int rowCount = 0;
                int cloneNodeCount = 0;
                // Ends up as the index of the row just above the lifted block. Each emitted row is
                // inserted after rows[loopCount], and loopCount then moves to that new row.
                int loopCount = 0;
                XmlNode cloneRow = null;
                // Template rows are collected bottom-up as the scan finds them, and are reversed
                // before output.
                List<XmlNode> lstCloneRow = new List<XmlNode>();
                string fieldName = "";
                List<string> lstLoopMacros = new List<string>();
                bool returnedVal = false;
                DateTime? dt = null;
                DateTime? dtPrev = null;

                List<MacroMaster> lstPrimaryMacros = new List<MacroMaster>();
                List<MacroMaster> lstSalaryMacros = new List<MacroMaster>();
                List<MacroMaster> lstAttendMacros = new List<MacroMaster>();

                DataTable dtPrimary = new DataTable();
                DataTable dtStr = new DataTable();
                List<DailyAtten> lstAttend = new List<DailyAtten>();
                List<DailyAtten> lstPrevAttend = new List<DailyAtten>();
                SalaryMonth salMnth = new SalaryMonth();
                SalaryMonth prevSalMnth = new SalaryMonth();

                List<MacroMaster> lstMacro = new List<MacroMaster>();
                Company objCompany = new Company();
                List<ConstantMaster> lstConstants = new List<ConstantMaster>();
                List<Currency> lstCurrency = new List<Currency>();
                Currency currencyObj = new Currency();
                List<Bank> lstBanks = new List<Bank>();
                // Reset before the GetCommonData call, so no sponsor value from the caller
                // survives into the output.
                sponsor = new Sponsor();

                DaldeNix.DAL.SalarySlipDB objSalSlipDB = new DaldeNix.DAL.SalarySlipDB(mCompanyCode);
                SpinePayCommon.BLL.AppSetUpManager appSetUpMgr = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);

                int prevmonth = 0;
                int prevyear = 0;
                // Worked on a newly constructed SalaryMonth. The previous month is derived again
                // once GetCommonData has returned salMnth.
                prevmonth = salMnth.mnth == 1 ? 12 : (salMnth.mnth - 1);
                prevyear = salMnth.mnth == 1 ? (salMnth.year - 1) : salMnth.year;

                XmlDocument xdoc = new XmlDocument();
                xdoc.Load(tempPath);

                XmlDocument xlDoc = xdoc;
                // GetElementsByTagName returns a live list, so each removal or insertion below
                // changes which row an index points to. Both the upward scan and the insertion
                // index depend on this.
                XmlNodeList rows = xdoc.DocumentElement.GetElementsByTagName("Row");

                rowCount = 0;
                // Once a macro row has been seen, the first row above it without "@@" ends the
                // scan. Only the lowest contiguous block of macro rows is lifted, and plain rows
                // below it stay. Example: rows 0-3 plain, 4-5 macros, 6 a plain footer. Row 6 is
                // skipped, rows 5 and 4 are lifted, row 3 stops the scan, and loopCount is 3.
                bool filterCloneRow = false;
                // The scan runs from the last row upward, down to the first row.
                cloneNodeCount = rows.Count - 1;

                while (cloneNodeCount >= 0)
                {
                    try
                    {
                        if (filterCloneRow && !rows[cloneNodeCount].InnerText.Contains(@"@@"))
                            break;

                        int nodeCount = rows[cloneNodeCount].ChildNodes.Count;
                        int i = 0;

                        while (i < nodeCount)
                        {

                            XmlNode node = rows[cloneNodeCount].ChildNodes[i];

                            int nodeCount1 = node.ChildNodes.Count;
                            int j = 0;

                            while (j < nodeCount1)
                            {
                                // Looks at each child (the cell's data element) of each cell in
                                // the row; any "@@" in one of them marks the whole row as a
                                // template row.
                                if (node.ChildNodes[j].InnerText.Contains(@"@@"))
                                {
                                    filterCloneRow = true;
                                    // The clone is kept before the row is removed. The output
                                    // therefore holds only filled copies, and the raw macro row
                                    // never appears.
                                    cloneRow = rows[cloneNodeCount].Clone();
                                    lstCloneRow.Add(cloneRow);
                                    rowCount = cloneNodeCount;
                                    rows[cloneNodeCount].ParentNode.RemoveChild(rows[cloneNodeCount]);
                                    loopCount = cloneNodeCount - 1;
                                }
                                j++;
                            }
                            i++;
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // Any exception while checking a row is ignored, and the scan moves on to the
                    // row above.
                    cloneNodeCount--;
                }

                // Number of template rows emitted for each employee.
                int cneNodeCount = lstCloneRow.Count;
                int k = 0;

                while (k < cneNodeCount)
                {
                    int colCount = lstCloneRow[k].ChildNodes.Count;
                    int m = 0;

                    while (m < colCount)
                    {

                        XmlNode cell = lstCloneRow[k].ChildNodes[m];
                        if (cell.HasChildNodes)
                        {
                            if (cell.ChildNodes[0].InnerText.Contains(@"@@"))
                            {
                                // Macro names are collected in lower case from each cell's first
                                // child; GetCommonData uses them to choose which data to load.
                                lstLoopMacros.Add(cell.ChildNodes[0].InnerText.ToLower());
                            }
                        }
                        m++;
                    }
                    k++;
                }

                if (objXLBuilder.includeAttendence == true)
                {
                    // Attendance data is requested only if a template row holds a macro starting
                    // with one of these four prefixes; otherwise the flag is cleared before
                    // GetCommonData runs.
                    if (!lstLoopMacros.Any(x => x.StartsWith("@@dtype") || x.StartsWith("@@prevdtype") || x.StartsWith("@@at") || x.StartsWith("@@af")))
                    {
                        objXLBuilder.includeAttendence = false;
                    }
                }
                GetCommonData(objXLBuilder.objReportFilters, objXLBuilder.objStandardFilters, lstLoopMacros, new List<string>(),
                        objXLBuilder.includeSalary, objXLBuilder.includeStructure, objXLBuilder.includeAttendence, objXLBuilder.includeFNF, ref msg, ref lstSalaryMacros, ref lstAttendMacros, ref lstMacro, ref dtPrimary, ref dtStr,
                        ref lstConstants, ref objCompany, ref lstAttend, ref lstPrevAttend, ref lstCurrency, ref salMnth, ref prevSalMnth, ref lstPrimaryMacros, ref sponsor, ref lstBanks);

                // Example: month 1 gives month 12 of the year before; month 5 gives month 4 of the
                // same year.
                prevmonth = salMnth.mnth == 1 ? 12 : (salMnth.mnth - 1);
                prevyear = salMnth.mnth == 1 ? (salMnth.year - 1) : salMnth.year;

                // A missing or empty primary or structure table, or a missing company, ends the
                // call before any file is written.
                if (dtStr == null || dtPrimary == null || objCompany == null || (dtStr.Rows.Count == 0) || dtPrimary.Rows.Count == 0)
                {
                    msg = "Record not found";
                    returnedVal = false;
                    return returnedVal;
                }

                // Longer names come first, so a macro is replaced before any shorter macro name
                // that is a prefix of it can match part of its token.
                lstMacro = lstMacro.OrderByDescending(x => x.MacroName.Length).ToList();

                // The template rows were removed from the document, so this covers only the fixed
                // cells such as headers and footers.
                XmlNodeList amounts = xdoc.DocumentElement.GetElementsByTagName("Data");
                int totalMacros = lstMacro.Count;

                for (int i = 0; i < amounts.Count; i++)
                {
                    try
                    {
                        if (amounts[i].InnerText.Contains(@"@@"))
                        {
                            // Each pass runs every macro once. The loop repeats only under the
                            // condition checked after the pass.
                            while (true)
                            {
                                // Snapshot used after the pass to tell whether anything was
                                // replaced.
                                string strBeforePass = amounts[i].InnerXml;
                                for (int j = 0; j < totalMacros; j++)
                                {
                                    MacroMaster macro = lstMacro[j];
                                    // Each of these branches replaces the token it tested for,
                                    // without regard to case, and keeps the rest of the cell as it is.
                                    if (amounts[i].InnerXml.ToLower().Contains("@@monthyear") == true)
                                    {
                                        // Uses the month name of the report's from month in "MMM"
                                        // form, not the current date.
                                        amounts[i].InnerXml = ReplaceHeaderMacro(amounts[i].InnerXml, "@@monthyear", CommonFunctions.GetMonthYearName(objXLBuilder.objReportFilters.fromMnth_year, "MMM"));
                                    }
                                    else if (amounts[i].InnerXml.ToLower().Contains("@@wps_mnthyearyyyymm") == true)
                                    {
                                        string DateFormat = "yyyyMM";
                                        // This and the next two tokens use the clock at generation
                                        // time.
                                        var time = DateTime.Now;
                                        var timedate = time.ToString(DateFormat);
                                        amounts[i].InnerXml = ReplaceHeaderMacro(amounts[i].InnerXml, "@@wps_mnthyearyyyymm", timedate);
                                    }
                                    else if (amounts[i].InnerXml.ToLower().Contains("@@wps_timehhmm") == true)
                                    {
                                        string DateFormat = "HHmm";
                                        var time = DateTime.Now;
                                        var timedate = time.ToString(DateFormat);
                                        amounts[i].InnerXml = ReplaceHeaderMacro(amounts[i].InnerXml, "@@wps_timehhmm", timedate);
                                    }
                                    else if (amounts[i].InnerXml.ToLower().Contains("@@wps_dateyyyymmdd") == true)
                                    {
                                        string DateFormat = "yyyyMMdd";
                                        var time = DateTime.Now;
                                        var timedate = time.ToString(DateFormat);
                                        amounts[i].InnerXml = ReplaceHeaderMacro(amounts[i].InnerXml, "@@wps_dateyyyymmdd", timedate);
                                    }
                                    else if (amounts[i].InnerXml.ToLower().Contains("@@companyaddress") == true)
                                    {
                                        amounts[i].InnerXml = ReplaceHeaderMacro(amounts[i].InnerXml, "@@companyaddress", objCompany.add1 + " " + objCompany.add2 + " " + objCompany.add3);
                                    }
                                    if (amounts[i].InnerXml.Contains(@"@@") == true)
                                    {
                                        try
                                        {
                                            // Sponsor values are used only for sponsormaster
                                            // macros when the country code is 974 or 973, and are
                                            // formatted by formatData with field type 14 when the
                                            // macro's type is 0.
                                            if (macro.TabName.ToLower() == "sponsormaster" &&
                                                ((SpineDBHelper.SpinePayFilters.CountryCode == "974") || (SpineDBHelper.SpinePayFilters.CountryCode == "973")))
                                            {
                                                amounts[i].InnerXml = ReplaceHeaderMacro(amounts[i].InnerXml, macro.MacroName,
                                                    Convert.ToString(objSalSlipDB.formatData(sponsor.GetType().GetProperty(macro.FieldName).GetValue(sponsor, null),
                                                    macro.FieldTypeId == 0 ? 14 : macro.FieldTypeId, macro.FieldName, true, CommonFunctions.dateFormatNo)));
                                            }
                                            else
                                            {
                                                // Every other macro is read from Company by
                                                // reflection on its FieldName. A name that Company
                                                // lacks throws, which is ignored, and the token is
                                                // left for later macros.
                                                amounts[i].InnerXml = ReplaceHeaderMacro(amounts[i].InnerXml, macro.MacroName,
                                                Convert.ToString(objCompany.GetType().GetProperty(macro.FieldName).GetValue(objCompany, null)));
                                            }
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                                // Loop again only while the remaining text still contains a known
                                // macro name and the last pass changed the cell. Unknown "@@" tokens
                                // and failed replacements cannot be replaced, so stopping here avoids
                                // an endless loop.
                                if (amounts[i].InnerXml.Contains(@"@@") == true)
                                {
                                    bool iscontinued = false;
                                    // Example: "Total @@companyname." splits into "Total ", "" and
                                    // "companyname."; the regex cuts these to "Total", "" and
                                    // "companyname", and "@@companyname" is then looked up.
                                    var listOfSplit = amounts[i].InnerXml.ToString().Split('@').ToList();
                                    foreach (var item in listOfSplit)
                                    {
                                        if (!string.IsNullOrEmpty(item))
                                        {
                                            string newSplitString = Regex.Replace(item, @"[^A-Za-z0-9]+", string.Empty);
                                            if (amounts[i].InnerXml.Contains(@"@@") && amounts[i].InnerXml.Contains(@"@@" + newSplitString))
                                            {
                                                // Macro names are lower-cased, but the piece is
                                                // compared as it stands.
                                                if (lstMacro.Where(x => x.MacroName.ToLower() == @"@@" + newSplitString).Count() > 0)
                                                {
                                                    iscontinued = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    if (iscontinued == true && amounts[i].InnerXml != strBeforePass)
                                    {
                                        continue;
                                    }
                                }
                                break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (lstCloneRow != null && lstCloneRow.Count > 0)
                {
                    // Puts the template rows back into top-to-bottom document order.
                    lstCloneRow.Reverse();

                    int empCount = dtPrimary.Rows.Count;
                    DataRow dtEmp = null;
                    int srNo = 0;
                    // One copy of every template row per employee, in dtPrimary order. srNo counts
                    // employees from 1.
                    foreach (DataRow emp in dtPrimary.Rows)
                    {
                        srNo++;
                        dt = salMnth.DTFrom;
                        dtPrev = prevSalMnth.DTFrom;

                        // Structure row matched by EMP_T_CODE. When none matches, dtEmp is null
                        // and a macro below that reads it throws; only the bank lookup catches
                        // this.
                        dtEmp = dtStr.AsEnumerable().FirstOrDefault(x => Convert.ToString(x["EMP_T_CODE"]) == Convert.ToString(emp["EMP_T_CODE"]));
                        for (int i = 0; i < cneNodeCount; i++)
                        {
                            // A fresh clone for each employee keeps the stored template unfilled.
                            XmlNode cloneRow1 = lstCloneRow[i].Clone();

                            // Parent of the last row, which is the element the filled rows are
                            // inserted into.
                            int rowCount1 = rows.Count - 1;
                            XmlNode xMode = rows[rowCount1].ParentNode;
                            int colCount = cloneRow1.ChildNodes.Count;

                            for (int j = 0; j < colCount; j++)
                            {
                                XmlNode cell = cloneRow1.ChildNodes[j];

                                // A cell with no child, such as an empty styled cell, has no text
                                // and is left as it is.
                                string nodeText = cell.HasChildNodes ? cell.ChildNodes[0].InnerText : "";

                                string cellInnerTextUpper = nodeText.ToUpper();

                                if (cell.HasChildNodes)
                                {

                                    if (cellInnerTextUpper == "@@SRNO")
                                    {
                                        // maxSrNo empty gives the plain count, and "0" gives a
                                        // blank. Otherwise the count is zero-padded to maxSrNo
                                        // digits and blanked once it reaches 10 to that power.
                                        // Example with "3": 7 gives "007"; 1000 is checked against
                                        // 1000 and gives "".
                                        nodeText = string.IsNullOrEmpty(objXLBuilder.maxSrNo) ? Convert.ToString(srNo) :
                                           (Convert.ToInt32(objXLBuilder.maxSrNo) == 0 ? "" :
                                           (Convert.ToInt32(Convert.ToString(srNo).PadLeft(Convert.ToInt32(objXLBuilder.maxSrNo), '0'))
                                           >= Convert.ToInt32("1".PadRight(Convert.ToInt32(objXLBuilder.maxSrNo) + 1, '0')) ? ""
                                           : Convert.ToString(srNo).PadLeft(Convert.ToInt32(objXLBuilder.maxSrNo), '0')));
                                    }
                                    else if (cellInnerTextUpper == "@@DATE")
                                    {
                                        nodeText = CommonFunctions.FormatDate(DateTime.Now, CommonFunctions.dateFormatNo);
                                    }
                                    else if (cellInnerTextUpper == "@@SALARYMONTH")
                                    {
                                        // Taken from the employee's own mnth_year value.
                                        nodeText = CommonFunctions.GetMonthYearName(Convert.ToInt32(emp["mnth_year"]), "MMM");
                                    }
                                    else if (cellInnerTextUpper == "@@NOTES")
                                    {
                                        // Blank whenever structure data is included.
                                        nodeText = objXLBuilder.includeStructure ? "" : Convert.ToString(emp["Notes"]);
                                    }
                                    else if (cellInnerTextUpper == "@@EMPBANK_PRIMARY")
                                    {
                                        try
                                        {

                                            var BankId = Convert.ToInt32(dtEmp["BankId"]);
                                            // A bank id of 0 or less, or an id not in lstBanks,
                                            // gives no bank name.
                                            nodeText = BankId > 0 ? lstBanks?.FirstOrDefault(x => x.Bankid == BankId)?.BankName : "";
                                        }
                                        catch { }
                                    }
                                    else if (lstSalaryMacros.Where(x => x.MacroName.ToUpper() == cell.ChildNodes[0].InnerText.ToUpper()).Count() > 0)
                                    {

                                        // Salary macros are recognised from lstSalaryMacros, but
                                        // their field name and type come from lstPrimaryMacros.
                                        if (cellInnerTextUpper.Contains(("AmtInWords").ToUpper()))
                                        {
                                            var currencyId = Convert.ToInt32(dtEmp["CurrencyId"]);
                                            // A currency id of 0 or less falls back to currency 1.
                                            currencyId = currencyId > 0 ? currencyId : 1;
                                            currencyObj = lstCurrency != null ? lstCurrency.FirstOrDefault(x => x.CurrencyId == currencyId) : null;
                                            // Removes an upper-case "_AMTINWORDS" from the field
                                            // name. For example, X_AMTINWORDS reads the amount in
                                            // column X.
                                            fieldName = lstPrimaryMacros.FirstOrDefault(x => x.MacroName.ToUpper() == cellInnerTextUpper)?.FieldName.ToString().Replace("_AmtInWords".ToUpper(), "");
                                            // For a zero amount, "Zero " is prefixed to the
                                            // converted words. An unknown currency id gives
                                            // currency id 0 with empty unit names.
                                            nodeText = Convert.ToDecimal(emp[fieldName]) == decimal.Zero ? "Zero " + CommonFunctions.ConvertNumberToWord(currencyObj?.CurrencyId ?? 0, Convert.ToDouble(emp[fieldName]),
                                                    currencyObj?.RupeeUnitName, currencyObj?.PaisaUnitName)
                                                    : CommonFunctions.ConvertNumberToWord(currencyObj?.CurrencyId ?? 0, Convert.ToDouble(emp[fieldName]),
                                                    currencyObj?.RupeeUnitName, currencyObj?.PaisaUnitName);
                                        }
                                        else
                                        {
                                            fieldName = lstPrimaryMacros.FirstOrDefault(x => x.MacroName.ToUpper() == cellInnerTextUpper)?.FieldName;
                                            // Field type 12 is written as a formatted date, 11 as
                                            // a numeric cell, and anything else as text.
                                            if (lstPrimaryMacros.FirstOrDefault(x => x.MacroName.ToUpper() == cellInnerTextUpper)?.FieldTypeId == 12)
                                            {
                                                nodeText = Convert.ToString(CommonFunctions.FormatDate(Convert.ToDateTime(emp[fieldName]), CommonFunctions.dateFormatNo));
                                            }
                                            else if (lstPrimaryMacros.FirstOrDefault(x => x.MacroName.ToUpper() == cellInnerTextUpper)?.FieldTypeId == 11)
                                            {
                                                XmlDocument xDoc = new XmlDocument();
                                                // The new data element carries ss:Type Number in the
                                                // spreadsheet namespace, so Excel reads the value as
                                                // a number rather than as text.
                                                xDoc.LoadXml(string.Format("<Data ss:Type='Number' m='data' xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet' xmlns='urn:schemas-microsoft-com:office:spreadsheet'>{0}</Data>", Convert.ToDouble(emp[fieldName])));
                                                var importedNode = cell.OwnerDocument.ImportNode(xDoc.DocumentElement, true);
                                                cell.ReplaceChild(importedNode, cell.ChildNodes[0]);
                                                cloneRow1.ChildNodes[j].ChildNodes[0].InnerXml = cell.InnerXml;
                                                // The cell's text is the number itself, and the
                                                // write-back after the branches leaves it as the
                                                // data element's content.
                                                nodeText = cell.InnerText;
                                            }
                                            else
                                            {
                                                nodeText = Convert.ToString(emp[fieldName]);

                                            }
                                        }
                                    }
                                    else if (lstAttendMacros.Where(x => x.MacroName.ToUpper() == cellInnerTextUpper).Count() > 0)
                                    {
                                        // Despite the list's name, these values come from the
                                        // structure row dtEmp; field name and type come from
                                        // lstPrimaryMacros.
                                        fieldName = lstPrimaryMacros.FirstOrDefault(x => x.MacroName.ToUpper() == cellInnerTextUpper)?.FieldName;
                                        if (lstPrimaryMacros.FirstOrDefault(x => x.MacroName.ToUpper() == cellInnerTextUpper)?.FieldTypeId == 12)
                                        {
                                            nodeText = CommonFunctions.FormatDate(Convert.ToString(dtEmp[fieldName]), CommonFunctions.dateFormatNo);
                                            // The date "01-Jan-1900" is the sentinel for an empty
                                            // date, checked against the text produced by format
                                            // 133. It is blanked, as a missing date is.
                                            if (nodeText == "01-Jan-1900")
                                            {
                                                nodeText = "";
                                            }
                                        }
                                        else
                                        {
                                            if (fieldName.ToLower() == "sex" || fieldName.ToLower() == "marital_status" || fieldName.ToLower() == "empstatus")
                                            {
                                                // Coded values for these three fields are shown as
                                                // their ItemText from the constants list; a code
                                                // with no match gives null.
                                                nodeText = lstConstants.FirstOrDefault(y => y.FieldName.ToLower() == fieldName.ToLower() && y.ItemVal.ToLower() == Convert.ToString(dtEmp[fieldName]).ToLower())?.ItemText;
                                            }
                                            else
                                            {
                                                nodeText = Convert.ToString(dtEmp[fieldName]);
                                            }
                                        }
                                    }
                                    else if ((objXLBuilder.includeAttendence == true && (cellInnerTextUpper.Contains(("@@DTYPE").ToUpper()) ||
                                        cellInnerTextUpper.Contains(("@@PREVDTYPE").ToUpper()) ||
                                        cellInnerTextUpper.Contains(("@@AT").ToUpper()) ||
                                        cellInnerTextUpper.Contains(("@@AF").ToUpper()) ||
                                        cellInnerTextUpper.Contains(("@@PREVAF").ToUpper()) ||
                                        cellInnerTextUpper.Contains(("@@PREVAT").ToUpper())))
                                        ||
                                        cellInnerTextUpper.ToUpper().Contains("@@OldDaType".ToUpper()) ||
                                        cellInnerTextUpper.ToUpper().Contains("@@PrevOldDaType".ToUpper())
                                        )
                                    {
                                        // Daily rows are matched on the integer EMP_CODE, whereas
                                        // dtEmp was matched on EMP_T_CODE.
                                        var curEmpAttend = lstAttend?.Where(x => x.emp_code == Convert.ToInt32(emp["EMP_CODE"])).ToList();
                                        var prevEmpAttend = lstPrevAttend?.Where(x => x.emp_code == Convert.ToInt32(emp["EMP_CODE"])).ToList();
                                        if (curEmpAttend != null)
                                        {
                                            // The day number follows the first underscore, so
                                            // "@@DTYPE_5" gives 5. A token with no underscore or a
                                            // non-numeric suffix throws, and only the outer
                                            // handler catches that.
                                            var dTypeNum = Convert.ToInt32((nodeText.Split('_')[1]));
                                            // GetDate receives the day number, the month-year and
                                            // that month's first and last dates. The current month
                                            // comes from the report filter, the previous one from
                                            // prevmonth and prevyear.
                                            dt = GetDate(dTypeNum, objXLBuilder.objReportFilters.fromMnth_year, CommonFunctions.GetStartDateOfMonth(objXLBuilder.objReportFilters.fromMnth_year),
                                                CommonFunctions.GetLastDateOfMonth(objXLBuilder.objReportFilters.fromMnth_year));
                                            dtPrev = GetDate(dTypeNum, CommonFunctions.MonthYear(prevyear, prevmonth), CommonFunctions.GetStartDateOfMonth(CommonFunctions.MonthYear(prevyear, prevmonth)),
                                                 CommonFunctions.GetLastDateOfMonth(CommonFunctions.MonthYear(prevyear, prevmonth)));

                                            // When both dates are null the cell keeps its macro
                                            // text.
                                            if (dt != null || dtPrev != null)
                                            {
                                                // fieldName holds the result from here on and starts
                                                // as the macro text.
                                                fieldName = nodeText;
                                                if (cellInnerTextUpper.Contains(("@@DTYPE")))
                                                {
                                                    // Example: UDAType1 "P" and UDAType2 "A" give "P/A";
                                                    // a second type of "---" or empty adds nothing.
                                                    fieldName = curEmpAttend?.FirstOrDefault(x => x.Dt == dt)?.UDAType1;
                                                    if (!string.IsNullOrEmpty(curEmpAttend?.FirstOrDefault(x => x.Dt == dt)?.UDAType2) &&
                                                        curEmpAttend?.FirstOrDefault(x => x.Dt == dt)?.UDAType2 != "---")
                                                    {
                                                        fieldName += "/" + curEmpAttend?.FirstOrDefault(x => x.Dt == dt)?.UDAType2;
                                                    }
                                                }
                                                else if (cellInnerTextUpper.Contains(("@@PREVDTYPE")))
                                                {
                                                    fieldName = prevEmpAttend?.FirstOrDefault(x => x.Dt == dtPrev)?.UDAType1;
                                                    if (!string.IsNullOrEmpty(prevEmpAttend?.FirstOrDefault(x => x.Dt == dtPrev)?.UDAType2) &&
                                                        prevEmpAttend?.FirstOrDefault(x => x.Dt == dtPrev)?.UDAType2 != "---")
                                                    {
                                                        fieldName += "/" + prevEmpAttend?.FirstOrDefault(x => x.Dt == dtPrev)?.UDAType2;
                                                    }
                                                }
                                                else if (cellInnerTextUpper.ToUpper().Contains("@@olddatype1".ToUpper()) ||
                                                    cellInnerTextUpper.ToUpper().Contains("@@Prevolddatype1".ToUpper()))
                                                {
                                                    // A "@@PREV" prefix reads the previous month's row
                                                    // for dtPrev; otherwise the current month's row for
                                                    // dt is read.
                                                    if (cellInnerTextUpper.ToUpper().Contains("@@prev".ToUpper()))
                                                    {
                                                        fieldName = prevEmpAttend?.Where(x => x.Dt == dtPrev)?.Select(x => x.OldDaType1)?.FirstOrDefault();
                                                    }
                                                    else
                                                    {
                                                        fieldName = curEmpAttend?.Where(x => x.Dt == dt)?.Select(x => x.OldDaType1)?.FirstOrDefault();
                                                    }
                                                }
                                                else if (cellInnerTextUpper.ToUpper().Contains("@@olddatype2".ToUpper()) ||
                                                    cellInnerTextUpper.ToUpper().Contains("@@Prevolddatype2".ToUpper()))
                                                {
                                                    if (cellInnerTextUpper.ToUpper().Contains("@@prev".ToUpper()))
                                                    {
                                                        fieldName = prevEmpAttend?.Where(x => x.Dt == dtPrev)?.Select(x => x.OldDaType2)?.FirstOrDefault();
                                                    }
                                                    else
                                                    {
                                                        fieldName = curEmpAttend?.Where(x => x.Dt == dt)?.Select(x => x.OldDaType2)?.FirstOrDefault();
                                                    }
                                                }
                                                else
                                                {
                                                    try
                                                    {
                                                        if (cell.ChildNodes[0].InnerText.ToUpper().Contains(("@@prev").ToUpper()))
                                                        {
                                                            // The property name is the token before its first
                                                            // underscore, upper-cased, without "@@PREV" or "@@".
                                                            // For example, "@@prevaf_3" reads AF. When no row
                                                            // has that date, the indexer throws and is caught,
                                                            // and fieldName still holds the macro text.
                                                            fieldName = Convert.ToString(prevEmpAttend?.Where(x => x.Dt == dtPrev).ToList()[0].GetType().GetProperty(cell.ChildNodes[0].InnerText.Split('_')[0].ToUpper().Replace("@@PREV", "").ToUpper()).GetValue(prevEmpAttend?.Where(x => x.Dt == dtPrev).ToList()[0], null));
                                                        }
                                                        else
                                                        {
                                                            fieldName = Convert.ToString(curEmpAttend?.Where(x => x.Dt == dt).ToList()[0].GetType().GetProperty(cell.ChildNodes[0].InnerText.Split('_')[0].Replace("@@", "").ToUpper()).GetValue(curEmpAttend?.Where(x => x.Dt == dt).ToList()[0], null));
                                                        }
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }
                                                }
                                                // A null or empty result is shown as "-".
                                                if (!string.IsNullOrEmpty(fieldName))
                                                {
                                                    nodeText = fieldName;
                                                }
                                                else
                                                {
                                                    nodeText = "-";
                                                }
                                            }
                                        }
                                    }
                                }
                                // Every cell with a child gets nodeText written back; text that
                                // matched no macro is written unchanged.
                                if (cell.HasChildNodes)
                                    cloneRow1.ChildNodes[j].ChildNodes[0].InnerText = nodeText;
                            }
                            // Trace: with loopCount 3, the first copy goes after row 3 and becomes
                            // row 4, and loopCount becomes 4. The next copy then goes after it,
                            // which keeps the copies in order.
                            xMode.InsertAfter(cloneRow1, rows[loopCount]);
                            loopCount++;
                        }
                    }
                }

                // Excel treats ss:ExpandedRowCount as an upper bound on rows, so it is raised to
                // at least the table's child count. That count includes column elements, so it
                // never falls below the number of rows.
                foreach (XmlNode node2 in xdoc.DocumentElement.GetElementsByTagName("Table"))
                {
                    double a = 0;
                    double b = 0;

                    Double.TryParse(node2.Attributes.GetNamedItem("ss:ExpandedRowCount").Value, out a);
                    Double.TryParse(Convert.ToString(node2.ChildNodes.Count), out b);
                    node2.Attributes.GetNamedItem("ss:ExpandedRowCount").Value = a > b ? Convert.ToString(a) : Convert.ToString(b);
                }

                if (!Directory.Exists(downPath))
                    Directory.CreateDirectory(downPath);



                if (objXLBuilder.includeWPSCoverPage == true)
                {
                    if (string.IsNullOrEmpty(objXLBuilder.totMacro) == false)
                    {
                        // Sums the column named by totMacro over every primary row; a DBNull value
                        // throws to the outer handler.
                        totAmount = dtPrimary.AsEnumerable().Sum(x => Convert.ToDouble(x[objXLBuilder.totMacro]));
                        string rupeeUnit = "";
                        string paisaUnit = "";
                        int currencyId = 0;

                        string defaultCurrency = appSetUpMgr.GetItem("Masters", "DefaultCurrency")?.SetupValue;
                        // Without a usable default currency, the words use currency id 0 and empty
                        // unit names.
                        if (!string.IsNullOrEmpty(defaultCurrency) && Convert.ToInt32(defaultCurrency) > 0)
                        {
                            var objCurrency = lstCurrency != null ? lstCurrency.FirstOrDefault(x => x.CurrencyId == Convert.ToInt32(defaultCurrency)) : null;
                            if (objCurrency != null)
                            {
                                rupeeUnit = objCurrency.RupeeUnitName;
                                paisaUnit = objCurrency.PaisaUnitName;
                                currencyId = objCurrency.CurrencyId;
                            }
                        }
                        totAmountInWords = CommonFunctions.ConvertNumberToWord(currencyId, totAmount, rupeeUnit, paisaUnit);
                    }
                    // The name is built from the sponsor's payer id and bank short name, stamped
                    // with the current date and time.
                    fileName = "SIF_" + Convert.ToString(sponsor.PayerEID) + "_" + sponsor.PayerBankShortName + "_" + CommonFunctions.FormatDate(DateTime.Now, "yyyyMMdd_HHmm") + ".xls";
                    recordCount = dtPrimary.AsEnumerable().Count();
                    if (objXLBuilder.macroList != null && objXLBuilder.macroList.Count > 0)
                    {
                        // Distinct stops the same macro from being added twice, since
                        // Dictionary.Add throws on a duplicate key. It compares case-sensitively,
                        // so copies that differ only in case remain.
                        objXLBuilder.macroList = objXLBuilder.macroList.Distinct().ToList();
                        foreach (string item in objXLBuilder.macroList)
                        {

                            if (item.ToLower() == "@@amt")
                            {
                                // Fixed-point format of the total computed above.
                                objXLBuilder.dic.Add(item, totAmount.ToString("F"));
                            }
                            else if (item.ToLower() == "@@amtword")
                            {
                                objXLBuilder.dic.Add(item, totAmountInWords);
                            }
                            else if (item.ToLower() == "@@mnthyear")
                            {
                                // Month-year text upper-cased, with " - " removed.
                                objXLBuilder.dic.Add(item, CommonFunctions.GetMonthYearName(objXLBuilder.objReportFilters.fromMnth_year, "MMM").Replace(" - ", "").ToUpper());
                            }
                            else if (item.ToLower() == "@@filename")
                            {
                                // Every "xls" in the name becomes "csv".
                                objXLBuilder.dic.Add(item, fileName.Replace("xls", "csv"));
                            }
                            else if (item.ToLower() == "@@date")
                            {
                                objXLBuilder.dic.Add(item, CommonFunctions.FormatDate(DateTime.Now, "ddMMMyyyy").ToUpper());
                            }
                            else if (item.ToLower() == "@@recordcount")
                            {
                                objXLBuilder.dic.Add(item, recordCount.ToString());
                            }
                            else if (item.ToLower() == "@@refno")
                            {
                                objXLBuilder.dic.Add(item, objXLBuilder.refNo);
                            }
                            else if (item.ToLower().Replace("@@", "") != "")
                            {
                                try
                                {
                                    // Any other macro reads the sponsor property named by its
                                    // FieldName. An unknown macro or property throws here and is
                                    // stored as an empty string.
                                    fieldName = lstMacro?.Where(x => x.MacroName.ToLower() == item.ToLower())?.FirstOrDefault()?.FieldName;
                                    objXLBuilder.dic.Add(item, Convert.ToString(sponsor.GetType().GetProperty(fieldName).GetValue(sponsor, null)));
                                }
                                catch
                                {
                                    objXLBuilder.dic.Add(item, "");
                                }
                            }
                        }
                    }
                }

                // Any earlier file of the same name is removed first.
                if (File.Exists(downPath + fileName))
                    File.Delete(downPath + fileName);

                // The whole document is written as one string; returnedVal becomes true only after
                // the write.
                using (var writer = new StreamWriter(downPath + fileName))
                {
                    writer.Write(xdoc.InnerXml.ToString());
                    returnedVal = true;
                }

                return returnedVal;
            }
            catch (Exception ex)
            {
                // Logs the failure against the type named by MYNAMESPACE and reports false.
                Type MyType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot generate XL document.", ex, MyType, SylaTec.ExceptionHandler.ExceptionType.eExceptionHandler_general);
                return false;
            }
        }
    }
}
