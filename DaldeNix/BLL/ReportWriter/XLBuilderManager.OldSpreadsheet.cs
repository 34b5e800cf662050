/*
 * Fills an XML spreadsheet template with report rows and writes the result under downPath.
 * GenerateFileOld loads the template, lifts out the rows holding @@ macros as row templates, and
 * passes their macro words to GetCommonData, whose ref results supply the salary rows (dtable),
 * employee rows (empDt), macro lists, company, sponsor, currencies, banks and attendance. It then
 * fills the remaining macro cells through ReplaceHeaderMacro. Next it clones the row templates
 * once per salary row, fills them and inserts them where the templates stood, steering by the live
 * Row list aNodes and the index rNo. Last, it raises table row counts, optionally builds WPS
 * cover-page values, and writes the file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;
using DaldeNix.DAL;
using SpinePayCommon.BO.Helpers;
using DraroTro.BO.Salary;
using SpinePayCommon.BO;
using DaldeNix.BLL.Attend;
using DraroTro.BLL;
using System.Text.RegularExpressions;
using System.Security;
using System.Web.UI;
using Microsoft.VisualBasic;
using DraroTro.BO;
using DraroTro.BO.Attend;
using DraroTro.BO.Loan;

namespace DaldeNix.BLL.ReportWriter
{
    #region XLBuilderManager
    public partial class XLBuilderManager
    {
        /// <summary>
        /// Returns true only after the filled document is written to downPath + fileName. When
        /// GetCommonData leaves no employee or salary rows, msg becomes "Record not found" and the
        /// result is false. Any exception is logged and gives false. fileName, totAmount,
        /// totAmountInWords and recordCount are set only on the WPS cover-page path, so on other
        /// paths fileName must already hold the name passed in by the caller.
        /// </summary>
        public bool GenerateFileOld(XLBuilder objXLBuilder, string tempPath, string downPath, ref string msg, ref string fileName, ref double totAmount, ref string totAmountInWords, ref Sponsor sponsor, ref int recordCount)
        {
            try
            {
                String fieldName = ""; bool isFileGenerated = false; int rNo = 0; int serialNo = 0; string rNoInc = string.Empty;
                // nSrcNo is reused. During the template scan it holds the index of the last
                // template row found. In the salary-row loop it holds the month-year key of the
                // row being filled. dt and dtPrev hold the day being filled in the current and the
                // previous month.
                DateTime? dt = default(DateTime); DateTime? dtPrev = default(DateTime); string genMacro = string.Empty; int nSrcNo;
                // lstClones gathers detached copies of the template rows, and lstMacroTemp gathers
                // the lower-case words found in their cells, which become the macro list handed to
                // GetCommonData.
                XmlNode tempCloneNode = null; List<XmlNode> lstClones = new List<XmlNode>(); List<string> lstMacroTemp = new List<string>();
                // GetCommonData fills these lists, which the code splits by where a value comes
                // from. lstDept drives the header pass and the cover-page sponsor lookup. lstEmp
                // names columns of empDt. lstWPS names columns of the salary rows in dtable.
                var lstDept = new List<MacroMaster>();
                var lstEmp = new List<MacroMaster>();
                var lstWPS = new List<MacroMaster>();
                // dtable yields one block of output rows per row and must carry EMP_CODE and
                // mnth_year columns. empDt holds employee master columns, and rows in it are found
                // by EMP_CODE.
                DataTable dtable = new DataTable();
                DataTable empDt = new DataTable();
                List<DailyAtten> dailyAttendlist = new List<DailyAtten>();
                List<DailyAtten> dailyAttendlistPrev = new List<DailyAtten>();
                SalaryMonth salaryMonth = new SalaryMonth();
                SalaryMonth salaryMonthPrev = new SalaryMonth();
                var lstMacro = new List<MacroMaster>();
                Company company = new Company();
                List<ConstantMaster> lstConstant = new List<ConstantMaster>();
                List<Currency> lstCurrency = new List<Currency>();
                Currency currency = new Currency(); List<Bank> lstBank = new List<Bank>();
                sponsor = new Sponsor();
                // These managers are used again inside the salary-row loop to reload the month
                // record and attendance for each row's own month.
                var objSalarySlipDB = new DAL.SalarySlipDB(mCompanyCode);
                var salMnthManager = new SalaryMonthManager(objSpineUserIdentity);
                var dailyAttenManager = new Attend.DailyAttenManager(objSpineUserIdentity);
                int prevmnth_year = 0;
                int prev_month = 0;
                prevmnth_year = salaryMonth.mnth == 1 ? 12 : (salaryMonth.mnth - 1);
                prev_month = salaryMonth.mnth == 1 ? salaryMonth.year - 1 : salaryMonth.year;

                // With XmlResolver set to null, loading the template resolves no external
                // resources such as DTDs or external entities.
                XmlDocument xdoc = new XmlDocument();
                xdoc.XmlResolver = null;
                xdoc.Load(tempPath);
                // predoc refers to the same XmlDocument instance as xdoc, so attributes it creates
                // belong to xdoc and can be attached to xdoc's nodes.
                XmlDocument predoc = xdoc;
                // The list returned by GetElementsByTagName is live: it reflects rows removed
                // during the scan and rows inserted later. The rNo arithmetic at insertion time
                // depends on this.
                XmlNodeList aNodes = xdoc.DocumentElement.GetElementsByTagName("Row");
                nSrcNo = 0; bool isDateFound = false;
                // The scan starts at the last Row in the whole document, across all tables.
                int iCounter = aNodes.Count - 1;
                // Scans rows from the bottom up, down to the first row, so that removing a
                // template row does not shift the index of rows not yet visited.
                while (iCounter >= 0)
                {
                    // An exception while checking one row is ignored, and the scan moves on to the
                    // row above.
                    try
                    {

                        // Rows without @@ below the first template row are passed over. Once a
                        // template row has been found, the first row above it without @@ ends the
                        // scan. So only the lowest contiguous block of macro rows becomes row
                        // templates, and any other @@ rows stay in place for the header pass.
                        if (isDateFound == true && !aNodes[iCounter].InnerText.Contains("@@"))
                        { break; }

                        for (int i = 0; i < aNodes[iCounter].ChildNodes.Count; i++)
                        {
                            // Each child of a cell, normally its Data element, is tested for the
                            // @@ marker.
                            for (int j = 0; j < aNodes[iCounter].ChildNodes[i].ChildNodes.Count; j++)
                            {
                                if (aNodes[iCounter].ChildNodes[i].ChildNodes[j].InnerText.Contains("@@"))
                                {
                                    isDateFound = true;
                                    // The row is cloned before it is removed, so lstClones keeps a
                                    // copy that no longer sits in the document and can be cloned
                                    // again for every salary row.
                                    tempCloneNode = aNodes[iCounter].Clone();
                                    lstClones.Add(tempCloneNode);
                                    nSrcNo = iCounter;
                                    aNodes[iCounter].ParentNode.RemoveChild(aNodes[iCounter]);
                                    // When the scan ends, rNo is the index of the row directly
                                    // above the topmost template row, and clones are inserted
                                    // after that row. For example, template rows at indices 5 and
                                    // 6 leave rNo at 4.
                                    rNo = iCounter - 1;
                                }
                            }
                        }
                    }
                    catch (Exception Ex1)
                    {
                    }

                    iCounter--;
                }
                // Only the first child of each template cell is read. Its text is lowered and
                // split on charSeparator, and every non-empty piece, macro or plain word, is added
                // to lstMacroTemp.
                foreach (var clTable in lstClones)
                {
                    foreach (XmlElement item in clTable)
                    {
                        if (item.HasChildNodes)
                        {
                            // Parameter Match
                            if (item.ChildNodes[0].InnerText.Contains("@@"))
                            {
                                string[] allWords = new string[] { "" };
                                allWords = item.ChildNodes[0].InnerText.ToLower().Split(charSeparator, StringSplitOptions.RemoveEmptyEntries);

                                foreach (string item2 in allWords)
                                {
                                    if (!String.IsNullOrEmpty(item2))
                                    {
                                        lstMacroTemp.Add(item2);
                                    }
                                }
                            }
                        }
                    }
                }

                // The macro words and both filter objects go to GetCommonData along with the
                // include flags. Every collection declared above is passed by ref, and whatever
                // GetCommonData leaves in them is the data the rest of the method reads.
                GetCommonData(objXLBuilder.objReportFilters, objXLBuilder.objStandardFilters, lstMacroTemp, new List<string>(), objXLBuilder.includeSalary, objXLBuilder.includeStructure,
                    objXLBuilder.includeAttendence, objXLBuilder.includeFNF, ref msg, ref lstWPS, ref lstEmp, ref lstDept, ref dtable, ref empDt, ref lstConstant, ref company,
                    ref dailyAttendlist, ref dailyAttendlistPrev, ref lstCurrency, ref salaryMonth, ref salaryMonthPrev, ref lstMacro, ref sponsor, ref lstBank);

                // prevmnth_year receives the previous month number and prev_month its year: month
                // 1 of year Y gives 12 and Y - 1, and month 5 gives 4 and Y. amt is the MonthYear
                // key of that month, year first as in the other MonthYear calls, and stays fixed
                // for the whole run as the month part of the previous-attendance cache key.
                prevmnth_year = salaryMonth.mnth == 1 ? 12 : (salaryMonth.mnth - 1);
                prev_month = salaryMonth.mnth == 1 ? salaryMonth.year - 1 : salaryMonth.year;
                int amt = SylaTec.CommonFunctions.MonthYear(prev_month, prevmnth_year);
                // Validation
                if (empDt != null && dtable != null && company != null && empDt.Rows.Count != 0 && dtable.Rows.Count != 0)
                {
                    // Longest macro names are tried first, so a macro whose name is the start of a
                    // longer one cannot overwrite part of the longer macro before the longer macro
                    // is matched.
                    lstDept = lstDept.OrderByDescending(x => x.MacroName.Length).ToList();

                    // This header pass visits every Data element still in the document. The row
                    // templates were removed earlier, so they are not touched here; only the other
                    // cells that hold @@ are filled.
                    XmlNodeList aNodes1 = xdoc.DocumentElement.GetElementsByTagName("Data");
                    for (int i1 = 0; i1 < aNodes1.Count; i1++)
                    {
                        try
                        {
                            if (aNodes1[i1].InnerText.Contains("@@"))
                            {
                                // When any header macro is one of these company fields, the
                                // company is reloaded from the selected company filter rather than
                                // taken from GetCommonData.
                                List<string> lstComp = new List<string> { "@@COMPANYNAME".ToLower(), "@@CompanyAddress".ToLower(), "@@CompanyCity".ToLower(), "@@CompanyBankAccount".ToLower(), "@@CompanyEmail".ToLower(), "@@CompanyFax".ToLower(), "@@CompanyPAN".ToLower(), "@@CompanyPFNO".ToLower(), "@@CompanyPhone".ToLower(), "@@CompanyPin".ToLower(), "@@CompanyStateName".ToLower() };
                                if (lstDept.Any(x => lstComp.Contains(x.MacroName.ToLower())))
                                {
                                    CompanyManager objComp = new CompanyManager(objSpineUserIdentity);
                                    // With no CompId filter, the company flagged IsDefault == 1 is
                                    // used. Otherwise Conversion.Val reads the leading number of
                                    // CompId, so "12abc" selects company 12. If no company
                                    // matches, company becomes null.
                                    if (string.IsNullOrWhiteSpace(objXLBuilder.objStandardFilters.CompId))
                                        company = objComp.GetList().Where(x => x.IsDefault == 1).FirstOrDefault();
                                    else
                                        company = objComp.GetList().Where(x => x.CompId == Convert.ToInt32(Conversion.Val(objXLBuilder.objStandardFilters.CompId) + "")).FirstOrDefault();
                                }
                                // Each pass of this loop can fill more than one macro in the cell.
                                // The loop repeats only while a known macro from lstDept is still
                                // present and the last pass changed the cell, so neither an unknown
                                // macro nor a failed replacement can make it loop forever.
                                while (true)
                                {
                                    // The cell is snapshotted before each pass so the end-of-pass
                                    // check can tell whether the pass changed anything.
                                    string strBeforePass = aNodes1[i1].InnerXml;
                                    // The fixed-macro chain below does not depend on item. For
                                    // each item, the first fixed macro still present in the cell
                                    // is replaced. Then, if the cell still holds @@, item's own
                                    // macro is filled from the sponsor or the company.
                                    foreach (MacroMaster item in lstDept)
                                    {
                                        if (aNodes1[i1].InnerXml.ToUpper().Contains("@@MonthYear".ToUpper()))
                                        {
                                            // The macro is matched without regard to case, and the
                                            // rest of the cell, including any markup inside it, is
                                            // kept as it is. The same holds in the other
                                            // ReplaceHeaderMacro branches below.
                                            aNodes1[i1].InnerXml = ReplaceHeaderMacro(aNodes1[i1].InnerXml, "@@MonthYear", SylaTec.CommonFunctions.GetMonthYearName(objXLBuilder.objReportFilters.fromMnth_year, "MMM"));
                                        }
                                        else if (aNodes1[i1].InnerXml.ToUpper().Contains("@@WPS_MNTHYEARYYYYMM".ToUpper()))
                                        {
                                            string strTable = "yyyyMM";
                                            // These WPS macros take the time of generation, not
                                            // the report month.
                                            string strFormat = DateTime.Now.ToString(strTable);
                                            aNodes1[i1].InnerXml = ReplaceHeaderMacro(aNodes1[i1].InnerXml, "@@WPS_MNTHYEARYYYYMM", strFormat);
                                        }
                                        else if (aNodes1[i1].InnerXml.ToUpper().Contains("@@WPS_TIMEHHMM".ToUpper()))
                                        {
                                            string strTable = "HHmm";
                                            string strFormat = DateTime.Now.ToString(strTable);
                                            aNodes1[i1].InnerXml = ReplaceHeaderMacro(aNodes1[i1].InnerXml, "@@WPS_TIMEHHMM", strFormat);
                                        }
                                        else if (aNodes1[i1].InnerXml.ToUpper().Contains("@@WPS_DateYYYYMMDD".ToUpper()))
                                        {
                                            string strTable = "yyyyMMdd";
                                            string strFormat = DateTime.Now.ToString(strTable);
                                            aNodes1[i1].InnerXml = ReplaceHeaderMacro(aNodes1[i1].InnerXml, "@@WPS_DateYYYYMMDD", strFormat);
                                        }
                                        else if (aNodes1[i1].InnerXml.ToUpper().Contains("@@companyaddress".ToUpper()))
                                        {
                                            // The three address lines are joined with single
                                            // spaces. A null company yields only the two spaces.
                                            // The result is XML-escaped before it goes into the
                                            // cell markup.
                                            string strAddress = company?.add1 + " " + company?.add2 + " " + company?.add3;
                                            aNodes1[i1].InnerXml = aNodes1[i1].InnerXml.Replace("@@CompanyAddress", System.Security.SecurityElement.Escape(strAddress));
                                        }
                                        else if (aNodes1[i1].InnerXml.ToUpper().Contains("@@grade".ToUpper()))
                                        {
                                            // These filter macros take the display names held in
                                            // objStandardFilters for the selected grade, branch,
                                            // department and so on.
                                            aNodes1[i1].InnerXml = aNodes1[i1].InnerXml.Replace("@@grade", objXLBuilder.objStandardFilters.GradeName);
                                        }
                                        else if (aNodes1[i1].InnerXml.ToUpper().Contains("@@branch".ToUpper()))
                                        {
                                            aNodes1[i1].InnerXml = aNodes1[i1].InnerXml.Replace("@@branch", objXLBuilder.objStandardFilters.BranchName);
                                        }
                                        else if (aNodes1[i1].InnerXml.ToUpper().Contains("@@department".ToUpper()))
                                        {
                                            aNodes1[i1].InnerXml = aNodes1[i1].InnerXml.Replace("@@department", objXLBuilder.objStandardFilters.DepartmentName);
                                        }
                                        else if (aNodes1[i1].InnerXml.ToUpper().Contains("@@designation".ToUpper()))
                                        {
                                            aNodes1[i1].InnerXml = aNodes1[i1].InnerXml.Replace("@@designation", objXLBuilder.objStandardFilters.DesignationName);
                                        }
                                        else if (aNodes1[i1].InnerXml.ToUpper().Contains("@@division".ToUpper()))
                                        {
                                            aNodes1[i1].InnerXml = aNodes1[i1].InnerXml.Replace("@@division", objXLBuilder.objStandardFilters.DivisionName);
                                        }
                                        else if (aNodes1[i1].InnerXml.ToUpper().Contains("@@unit".ToUpper()))
                                        {
                                            aNodes1[i1].InnerXml = aNodes1[i1].InnerXml.Replace("@@unit", objXLBuilder.objStandardFilters.UnitName);
                                        }
                                        else if (aNodes1[i1].InnerXml.ToUpper().Contains("@@category".ToUpper()))
                                        {
                                            aNodes1[i1].InnerXml = aNodes1[i1].InnerXml.Replace("@@category", objXLBuilder.objStandardFilters.CategoryName);
                                        }
                                        else if (aNodes1[i1].InnerXml.ToUpper().Contains("@@project".ToUpper()))
                                        {
                                            aNodes1[i1].InnerXml = aNodes1[i1].InnerXml.Replace("@@project", objXLBuilder.objStandardFilters.GroupName);
                                        }
                                        else if (aNodes1[i1].InnerXml.ToUpper().Contains("@@empname".ToUpper()))
                                        {
                                            aNodes1[i1].InnerXml = aNodes1[i1].InnerXml.Replace("@@empname", objXLBuilder.objStandardFilters.EmployeeName);
                                        }
                                        if (aNodes1[i1].InnerXml.Contains("@@"))
                                        {
                                            try
                                            {
                                                // Sponsor fields are used only for macros from the
                                                // sponsormaster table when the filter country code
                                                // is 974 or 973. The value is read by reflection
                                                // from the property named FieldName and formatted by
                                                // formatData, with FieldTypeId 0 passed as 14.
                                                if (item.TabName.ToLower() == "sponsormaster" && (SpineDBHelper.SpinePayFilters.CountryCode == "974" || SpineDBHelper.SpinePayFilters.CountryCode == "973"))
                                                {
                                                    aNodes1[i1].InnerXml = ReplaceHeaderMacro(aNodes1[i1].InnerXml, item.MacroName, Convert.ToString(objSalarySlipDB.formatData(sponsor.GetType().GetProperty(item.FieldName).GetValue(sponsor, null), item.FieldTypeId == 0 ? 14 : item.FieldTypeId, item.FieldName, true, SylaTec.CommonFunctions.dateFormatNo)));
                                                }
                                                else
                                                {
                                                    // Every other header macro reads the company
                                                    // property named by item.FieldName through
                                                    // reflection. If that property is missing or company
                                                    // is null, the exception is swallowed and the macro
                                                    // text stays in the cell.
                                                    aNodes1[i1].InnerXml = ReplaceHeaderMacro(aNodes1[i1].InnerXml, item.MacroName, Convert.ToString(company.GetType().GetProperty(item.FieldName).GetValue(company, null)));
                                                }
                                            }
                                            catch (Exception ex) { }
                                        }
                                    }
                                    // The remaining text is split on '@', and each piece is
                                    // stripped to letters and digits to rebuild a possible macro
                                    // name. For example, "Total @@companypan," yields
                                    // "companypan", and a match with a lstDept macro name after
                                    // lowering asks for another pass.
                                    if (aNodes1[i1].InnerXml.Contains("@@"))
                                    {
                                        bool isFind = false;
                                        List<string> lstSplit = aNodes1[i1].InnerXml.ToString().Split(new char[] { '@' }).ToList();
                                        foreach (string item2 in lstSplit)
                                        {
                                            if (!String.IsNullOrEmpty(item2))
                                            {
                                                // Underscores are stripped as well, so a macro name
                                                // containing an underscore is never counted as found
                                                // by this check.
                                                string newSplitString = Regex.Replace(item2, "[^A-Za-z0-9]+", string.Empty);

                                                if (aNodes1[i1].InnerXml.Contains("@@" + newSplitString))
                                                {
                                                    if (lstDept.Where(x => x.MacroName.ToLower() == "@@" + newSplitString).Count() > 0)
                                                    {
                                                        isFind = true;
                                                        break;
                                                    }
                                                }
                                            }

                                        }
                                        // The continue goes back to the while loop for another
                                        // pass. Every other path ends at a break, so the loop runs
                                        // at most as long as it keeps finding known macros and
                                        // the last pass changed the cell.
                                        if (isFind == true && aNodes1[i1].InnerXml != strBeforePass)
                                            continue;
                                        break;
                                    }
                                    // Reached when no @@ remains after the pass, so the cell is
                                    // finished.
                                    break;
                                }
                            }
                        }
                        catch (Exception Ex2)
                        {
                        }
                    }
                    // This is the row-template expansion. It runs only if the scan lifted at least
                    // one template row.
                    if ((lstClones != null && lstClones.Count > 0))
                    {
                        // The scan collected the templates bottom-first. Reversing them restores
                        // their order in the template, so each salary row's block keeps its
                        // original row order.
                        lstClones.Reverse();
                        // ToDictionary needs EMP_CODE to be unique in empDt. A duplicate code
                        // throws, and the outer catch then logs the error and returns false.
                        var objEmpDataRow = empDt.AsEnumerable().ToDictionary(r => Convert.ToString(r["EMP_CODE"]), r => r);
                        var dictSalaryMonth = new Dictionary<int, SalaryMonth>();
                        // These caches map (emp_code, month key) to that employee's attendance
                        // rows, so the filtering runs once per employee and month instead of once
                        // per macro.
                        var dictDailyAttendList = new Dictionary<Tuple<int, int>, List<DailyAtten>>();
                        var dictDailyAttendListPrev = new Dictionary<Tuple<int, int>, List<DailyAtten>>();
                        var dictDailyAttendListForOldDaType = new Dictionary<Tuple<int, int>, List<DailyAtten>>();
                        var dictDailyAttendListForOldDaTypePrev = new Dictionary<Tuple<int, int>, List<DailyAtten>>();
                        // The macro lookups are keyed by upper-case name. Two macros whose names
                        // differ only in case would make ToDictionary throw.
                        var lstMacro1 = lstMacro.ToDictionary(x => x.MacroName.ToUpper(), x => x);
                        var lstDeptDict = lstWPS.ToDictionary(x => x.MacroName.ToUpper(), x => x);
                        var lstEmpDict = lstEmp.ToDictionary(x => x.MacroName.ToUpper(), x => x);
                        var lstCurrencyDict = lstCurrency.ToDictionary(x => x.CurrencyId, x => x);
                        // Cell text is cut into words at spaces, commas and semicolons. A macro
                        // therefore matches only when it stands alone between these separators.
                        char[] arrSeparator = new char[] { ' ', ',', ';' };
                        foreach (DataRow empData in dtable.Rows)
                        {
                            int emp_code = Convert.ToInt32(empData["EMP_CODE"]);
                            // nSrcNo is reset here for every row, so the test below reduces to
                            // whether the row's mnth_year is non-zero. A non-zero value reloads
                            // that month and its previous month for this row.
                            nSrcNo = 0;
                            if (nSrcNo != Convert.ToInt32(empData["mnth_year"]) && Convert.ToInt32(empData["mnth_year"]) != 0)
                            {
                                nSrcNo = Convert.ToInt32(empData["mnth_year"]);
                                salaryMonth = salMnthManager.GetItem(nSrcNo);
                                prevmnth_year = salaryMonth.mnth == 1 ? 12 : (salaryMonth.mnth - 1);
                                prev_month = salaryMonth.mnth == 1 ? salaryMonth.year - 1 : salaryMonth.year;
                                // The previous month is looked up by its MonthYear key. A missing
                                // month is replaced with an empty SalaryMonth, so reading DTFrom
                                // below does not fail.
                                salaryMonthPrev = salMnthManager.GetItem(SylaTec.CommonFunctions.MonthYear(prev_month, prevmnth_year));
                                if (salaryMonthPrev == null)
                                    salaryMonthPrev = new SalaryMonth();
                                if (objXLBuilder.includeAttendence)
                                {
                                    // Attendance is loaded only when it is included, and only for
                                    // this employee, for the whole current month and the whole
                                    // previous month.
                                    dailyAttendlist = dailyAttenManager.GetList(emp_code, SylaTec.CommonFunctions.GetStartDateOfMonth(nSrcNo), SylaTec.CommonFunctions.GetLastDateOfMonth(nSrcNo));
                                    dailyAttendlistPrev = dailyAttenManager.GetList(emp_code, SylaTec.CommonFunctions.GetStartDateOfMonth(SylaTec.CommonFunctions.MonthYear(prev_month, prevmnth_year)), SylaTec.CommonFunctions.GetLastDateOfMonth(SylaTec.CommonFunctions.MonthYear(prev_month, prevmnth_year)));
                                }
                            }
                            else if (nSrcNo == 0)
                            {
                                // A row without a month falls back to the key of the salary month
                                // currently held, which is either GetCommonData's or the last one
                                // loaded.
                                nSrcNo = SylaTec.CommonFunctions.MonthYear(salaryMonth.year, (int)salaryMonth.mnth);
                            }

                            // serialNo counts salary rows starting at 1, once per row, however
                            // many template rows each block has.
                            serialNo++;
                            dt = salaryMonth.DTFrom;
                            dtPrev = salaryMonthPrev.DTFrom;

                            // Each template is cloned again for every salary row, so the stored
                            // templates keep their macros for the next row.
                            foreach (XmlNode xNode in lstClones.Select(x => x.Clone()))
                            {
                                tempCloneNode = xNode;
                                // New rows go into the parent of the document's last Row, which is
                                // the element the template rows were removed from.
                                int iCounter1 = aNodes.Count - 1;
                                var tNode = aNodes[iCounter1].ParentNode;
                                foreach (XmlElement xmlItem in tempCloneNode)
                                {
                                    if (xmlItem.HasChildNodes)
                                    {
                                        string[] allWords = new string[] { "" };
                                        // genMacro holds the cell text as filled so far, in its
                                        // own case. Each branch below rebuilds the text from
                                        // genMacro, and genMacro is updated after every word, so
                                        // in a cell with several macros, every replacement is kept.
                                        genMacro = xmlItem.ChildNodes[0].InnerText;
                                        // genMacro is only the source text. The words come from
                                        // the unfilled cell text, so a value that has already been
                                        // filled in is never itself read as a macro.
                                        allWords = xmlItem.ChildNodes[0].InnerText.Split(arrSeparator, StringSplitOptions.RemoveEmptyEntries);

                                        foreach (string word in allWords)
                                        {
                                            string strmacroName = word.ToUpper();
                                            // Words are matched after upper-casing, so the
                                            // template may spell a macro in any case, while
                                            // genMacro.Replace still uses the word's own spelling.
                                            if (strmacroName == "@@SRNO")
                                            {
                                                // With maxSrNo empty, the plain serial is used, and
                                                // with "0" the cell is blank. Otherwise the serial
                                                // is padded to maxSrNo digits and blanked once it no
                                                // longer fits. For example, with maxSrNo "3", serial
                                                // 7 gives "007", while serial 1000 reaches 1000 (a 1
                                                // followed by three zeros) and gives "".
                                                rNoInc = string.IsNullOrEmpty(objXLBuilder.maxSrNo) ? Convert.ToString(serialNo) :
                                                    (Convert.ToInt32(objXLBuilder.maxSrNo) == 0 ? "" :
                                                    (Convert.ToInt32(Convert.ToString(serialNo).PadLeft(Convert.ToInt32(objXLBuilder.maxSrNo), '0')) >= Convert.ToInt32("1".PadRight(Convert.ToInt32(objXLBuilder.maxSrNo) + 1, '0')) ? "" : Convert.ToString(serialNo).PadLeft(Convert.ToInt32(objXLBuilder.maxSrNo), '0')));
                                                xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, rNoInc);
                                            }
                                            else if (strmacroName == "@@DATE")
                                            {
                                                xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, SylaTec.CommonFunctions.FormatDate(DateTime.Now, SylaTec.CommonFunctions.dateFormatNo));
                                            }
                                            else if (strmacroName == "@@SALARYMONTH")
                                            {
                                                // With includeStructure, the month comes from
                                                // nSrcNo. Otherwise it comes from the row's own
                                                // mnth_year.
                                                xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word,
                                                    objXLBuilder.includeStructure ? SylaTec.CommonFunctions.GetMonthYearName(nSrcNo, "MMM") : SylaTec.CommonFunctions.GetMonthYearName(Convert.ToInt32(empData["mnth_year"]), "MMM"));
                                            }
                                            else if (xmlItem.ChildNodes[0].InnerText.ToUpper() == "@@NOTES")
                                            {
                                                xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, objXLBuilder.includeStructure ? "" : Convert.ToString(empData["Notes"]));
                                            }
                                            else if (strmacroName == "@@BANKNAME")
                                            {
                                                try
                                                {
                                                    // StatutoryBankId is read from the employee's empDt
                                                    // row. Conversion.Val turns empty or non-numeric
                                                    // text into 0, and 0 or a missing row leaves the
                                                    // bank name empty. A failure is swallowed, and the
                                                    // macro left in the cell is blanked afterwards.
                                                    int? bankId = empDt?.AsEnumerable().Where(y => Convert.ToString(y["EMP_CODE"]) == Convert.ToString(emp_code)).Select(y => Convert.ToInt32(Conversion.Val(Convert.ToString(y["StatutoryBankId"])))).FirstOrDefault();
                                                    xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, bankId > 0 ? lstBank?.Where(x => x.Bankid == bankId)?.FirstOrDefault()?.BankName : "");
                                                }
                                                catch { }
                                            }
                                            else if (strmacroName == "@@EMPBANK_PRIMARY")
                                            {
                                                try
                                                {
                                                    // Works like @@BANKNAME, but reads the employee's
                                                    // BankId column instead of StatutoryBankId.
                                                    int? bankId = empDt?.AsEnumerable().Where(y => Convert.ToString(y["EMP_CODE"]) == Convert.ToString(emp_code)).Select(y => Convert.ToInt32(Conversion.Val(Convert.ToString(y["BankId"])))).FirstOrDefault();
                                                    xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, bankId > 0 ? lstBank?.Where(x => x.Bankid == bankId)?.FirstOrDefault()?.BankName : "");
                                                }
                                                catch { }
                                            }
                                            else if (lstDeptDict.ContainsKey(strmacroName))
                                            {
                                                if (strmacroName.Contains("AMTINWORDS"))
                                                {
                                                    // The employee's CurrencyId is read from empDt, and
                                                    // 0 or a missing value becomes 1.
                                                    int? CurrencyId = empDt?.AsEnumerable().Where(y => Convert.ToString(y["EMP_CODE"]) == Convert.ToString(emp_code)).Select(y => Convert.ToInt32(Conversion.Val(Convert.ToString(y["CurrencyId"])))).FirstOrDefault();
                                                    // When the employee has no currency, currency id 1
                                                    // is assumed. If that id is not in lstCurrency,
                                                    // currency is null, and currency id 0 with empty
                                                    // unit names is used.
                                                    CurrencyId = CurrencyId > 0 ? CurrencyId : 1;  // default 1 for FirstOrDefault to function
                                                    currency = lstCurrency?.Where(x => x.CurrencyId == CurrencyId)?.FirstOrDefault();
                                                    // The amount column is the macro's FieldName with
                                                    // "_AMTINWORDS" removed. For example, FieldName
                                                    // "NET_AMTINWORDS" reads column "NET" of the salary
                                                    // row.
                                                    fieldName = lstMacro.Where(x => x.MacroName.ToUpper() == strmacroName).Select(x => x.FieldName).FirstOrDefault().ToString().Replace("_AMTINWORDS", "").ToString();
                                                    // A zero amount gets "Zero " in front of the
                                                    // converted words. The conversion receives the
                                                    // currency's id and unit names, or 0 and nulls when
                                                    // no currency was found.
                                                    xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, Convert.ToDecimal(empData[fieldName]) == 0 ? "Zero " + SylaTec.CommonFunctions.ConvertNumberToWord(currency?.CurrencyId ?? 0, Convert.ToDouble(empData[fieldName]), currency?.RupeeUnitName, currency?.PaisaUnitName) : SylaTec.CommonFunctions.ConvertNumberToWord(currency?.CurrencyId ?? 0, Convert.ToDouble(empData[fieldName]), currency?.RupeeUnitName, currency?.PaisaUnitName));
                                                    if (xmlItem.ChildNodes[0].InnerText.ToUpper().Contains("AMTINWORDS"))
                                                    {
                                                        xmlItem.ChildNodes[0].InnerText = genMacro.Replace(string.Format("{0:0}", Convert.ToInt64(empData[fieldName])) + "_AMTINWORDS".ToUpper(), Convert.ToDecimal(empData[fieldName]) == 0 ? "Zero " : strmacroName);
                                                        xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, SylaTec.CommonFunctions.ConvertNumberToWord(currency?.CurrencyId ?? 0, Convert.ToDouble(empData[fieldName]), currency?.RupeeUnitName, currency?.PaisaUnitName));
                                                    }
                                                }
                                                else
                                                {
                                                    if (lstMacro1.ContainsKey(strmacroName))
                                                    {
                                                        var objItem = lstMacro1[strmacroName];
                                                        fieldName = objItem.FieldName;
                                                        // FieldTypeId 12 is treated as a date: the column is
                                                        // converted to a DateTime and formatted with the
                                                        // application's date format.
                                                        if (objItem.FieldTypeId == 12)
                                                        {
                                                            xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, Convert.ToString(SylaTec.CommonFunctions.FormatDate(Convert.ToDateTime(empData[fieldName]), SylaTec.CommonFunctions.dateFormatNo)));
                                                        }
                                                        else
                                                        {
                                                            // FieldTypeId 11 is written as a plain double. When
                                                            // the cell holds only this one word, the cell is
                                                            // also typed as a number with format "0", so the
                                                            // spreadsheet stores a number rather than text.
                                                            if (objItem.FieldTypeId == 11)
                                                            {
                                                                string strcolumnValue = Convert.ToDouble(empData[fieldName]).ToString();
                                                                string strNumberFormat = "0";
                                                                xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, strcolumnValue);
                                                                string[] strCheckNumberDecimalValue = genMacro.Split(arrSeparator, StringSplitOptions.RemoveEmptyEntries);

                                                                // genMacro still holds the text from before this
                                                                // replacement, so the word count is that of the
                                                                // template cell. Cells that mix text with the value
                                                                // stay as strings.
                                                                if (strCheckNumberDecimalValue != null && strCheckNumberDecimalValue.Count() == 1)
                                                                {
                                                                    if (xmlItem.ChildNodes[0].Attributes.GetNamedItem("ss:Type") != null)
                                                                    {
                                                                        xmlItem.ChildNodes[0].Attributes.GetNamedItem("ss:Type").Value = "Number";
                                                                    }

                                                                    // The attribute must be created by the document that
                                                                    // owns the cell, which predoc is, before
                                                                    // SetNamedItem can attach it. Both the Data element
                                                                    // and its Cell receive the format and the type.
                                                                    XmlAttribute attributeCell = predoc.CreateAttribute("ss:Format");
                                                                    attributeCell.Value = strNumberFormat;
                                                                    xmlItem.ChildNodes[0].Attributes.SetNamedItem(attributeCell);
                                                                    xmlItem.SetAttribute("ss:Format", strNumberFormat);
                                                                    xmlItem.SetAttribute("ss:Type", "Number");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, Convert.ToString(empData[fieldName]));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else if (lstEmpDict.ContainsKey(strmacroName))
                                            {
                                                // For a macro whose FieldName is TRANSFERDATE, the
                                                // column name comes from FieldCaption instead of
                                                // FieldName.
                                                if (lstMacro.Any(x => x.MacroName.ToUpper() == strmacroName && x.FieldName.ToUpper() == "TRANSFERDATE"))
                                                {
                                                    fieldName = lstMacro.Where(x => x.MacroName.ToUpper() == strmacroName).Select(x => x.FieldCaption).FirstOrDefault();
                                                }
                                                else
                                                {
                                                    fieldName = lstMacro.Where(x => x.MacroName.ToUpper() == strmacroName).Select(x => x.FieldName).FirstOrDefault();
                                                }
                                                // A date field is formatted with the application's
                                                // date format. A missing employee row passes null to
                                                // FormatDate.
                                                if (lstMacro.Where(x => x.MacroName.ToUpper() == strmacroName).Select(x => x.FieldTypeId).FirstOrDefault() == 12)
                                                {
                                                    xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, SylaTec.CommonFunctions.FormatDate(empDt.AsEnumerable().Where(x => x.Field<int>("EMP_CODE") == emp_code).Select(x => Convert.ToString(x[fieldName])).FirstOrDefault(), SylaTec.CommonFunctions.dateFormatNo));
                                                    // The date 01-Jan-1900 stands for no date and is
                                                    // blanked. The Replace works on the current cell
                                                    // text.
                                                    if (xmlItem.ChildNodes[0].InnerText.Contains("01-Jan-1900"))
                                                    {
                                                        xmlItem.ChildNodes[0].InnerText = xmlItem.ChildNodes[0].InnerText.Replace("01-Jan-1900", "");
                                                    }
                                                }
                                                else if (fieldName.ToLower() == "sex" || fieldName.ToLower() == "marital_status" || fieldName.ToLower() == "empstatus")
                                                {
                                                    // Stored codes for sex, marital status and employee
                                                    // status are turned into display text through
                                                    // lstConstant, matching field name and stored value
                                                    // without regard to case. With no match the text is
                                                    // null, and String.Replace with null removes the
                                                    // macro from the cell.
                                                    xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, lstConstant.Where(x => x.FieldName.ToLower() == fieldName.ToLower() && x.ItemVal.ToLower() == empDt.AsEnumerable().Where(y => y.Field<int>("EMP_CODE") == emp_code).Select(y => Convert.ToString(y[fieldName]).ToLower()).FirstOrDefault()).Select(y => y.ItemText).FirstOrDefault());
                                                }
                                                else if (fieldName.ToLower() == "taxregime_")
                                                {
                                                    if (objXLBuilder.objReportFilters.fromMnth_year > 0)
                                                    {
                                                        string strFinancialYear = SylaTec.CommonFunctions.GetFinancialYear(SylaTec.CommonFunctions.GetStartDateOfMonth(objXLBuilder.objReportFilters.fromMnth_year));
                                                        // The column name is built from the financial year
                                                        // of the report's start month, keeping the part
                                                        // after the second character of each half. For
                                                        // example, a year text "AABB-CCDD" gives column
                                                        // "TaxRegime_BBDD".
                                                        string TaxRegime = "TaxRegime_" + strFinancialYear.Split('-')[0].Substring(2, strFinancialYear.Split('-')[0].Length - 2) + strFinancialYear.Split('-')[1].Substring(2, strFinancialYear.Split('-')[0].Length - 2);
                                                        // A column value of "1" prints "New Tax Regime". Any
                                                        // other value, or a missing employee row, prints
                                                        // "Old Tax Regime".
                                                        xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, empDt.AsEnumerable().Where(x => x.Field<int>("EMP_CODE") == emp_code).Select(x => Convert.ToString(x[TaxRegime])).FirstOrDefault() == "1" ? "New Tax Regime" : "Old Tax Regime");
                                                    }
                                                    else
                                                    {
                                                        xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, "");
                                                    }
                                                }
                                                else
                                                {
                                                    xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, empDt.AsEnumerable().Where(x => x.Field<int>("EMP_CODE") == emp_code).Select(x => Convert.ToString(x[fieldName])).FirstOrDefault());
                                                }
                                            }
                                            else if (strmacroName.Contains("@@DTYPE") || strmacroName.Contains("@@PREVDTYPE")
                                                || strmacroName.Contains("@@AT") || strmacroName.Contains("@@AF")
                                                || strmacroName.Contains("@@PREVAF") || strmacroName.Contains("@@PREVAT")
                                                || strmacroName.Contains("@@OLDDATYPE") || strmacroName.Contains("@@PREVOLDDATYPE"))
                                            {
                                                var currentDailyAttenList = new List<DailyAtten>();
                                                // The current month is cached under the row's own
                                                // month key. The previous month is cached under amt,
                                                // the key derived once from GetCommonData's salary
                                                // month.
                                                var indexCurr = Tuple.Create(emp_code, nSrcNo);
                                                if (!dictDailyAttendList.TryGetValue(indexCurr, out currentDailyAttenList))
                                                {
                                                    dictDailyAttendList[indexCurr] = currentDailyAttenList = dailyAttendlist?.Where(x => x.emp_code == emp_code).ToList();
                                                }

                                                var prevDailyAttenListForOldDaType = new List<DailyAtten>();
                                                var indexPrev = Tuple.Create(emp_code, amt);
                                                if (!dictDailyAttendListPrev.TryGetValue(indexPrev, out prevDailyAttenListForOldDaType))
                                                {
                                                    dictDailyAttendListPrev[indexPrev] = prevDailyAttenListForOldDaType = dailyAttendlistPrev?.Where(x => x.emp_code == emp_code).ToList();
                                                }

                                                // The lists are read back from the caches, so a list
                                                // cached for the same key by an earlier row is
                                                // reused rather than refiltered.
                                                currentDailyAttenList = dictDailyAttendList[indexCurr];
                                                prevDailyAttenListForOldDaType = dictDailyAttendListPrev[indexPrev];

                                                if (currentDailyAttenList != null)
                                                {
                                                    // The day number is the text after the first
                                                    // underscore. For example, "@@AT_5" gives 5, and
                                                    // GetDate maps it to a date in the current month and
                                                    // to one in the previous month, either of which may
                                                    // be null.
                                                    int srNoNew = Convert.ToInt32(word.Split('_')[1]);
                                                    dt = GetDate(srNoNew, nSrcNo, SylaTec.CommonFunctions.GetStartDateOfMonth(nSrcNo), SylaTec.CommonFunctions.GetLastDateOfMonth(nSrcNo));
                                                    dtPrev = GetDate(srNoNew, SylaTec.CommonFunctions.MonthYear(prev_month, prevmnth_year), SylaTec.CommonFunctions.GetStartDateOfMonth(SylaTec.CommonFunctions.MonthYear(prev_month, prevmnth_year)), SylaTec.CommonFunctions.GetLastDateOfMonth(SylaTec.CommonFunctions.MonthYear(prev_month, prevmnth_year)));
                                                    if (dt.HasValue || dtPrev.HasValue)
                                                    {
                                                        // fieldName starts as the word itself. When a lookup
                                                        // below fails by exception, the macro is put back
                                                        // unchanged and later blanked with the rest of the
                                                        // cell.
                                                        fieldName = word;

                                                        if (strmacroName.Contains("@@DTYPE"))
                                                        {
                                                            // The type shown is UDAType1, followed by
                                                            // "/UDAType2" when the second type is present and
                                                            // not "---". For example, "P" and "A" give "P/A".
                                                            fieldName = currentDailyAttenList?.Where(x => x.AttendCode == Convert.ToDateTime(dt).Date)?.Select(x => x.UDAType1)?.FirstOrDefault();

                                                            if (!string.IsNullOrEmpty(currentDailyAttenList?.Where(x => x.AttendCode == Convert.ToDateTime(dt).Date)?.Select(x => x.UDAType2)?.FirstOrDefault()) && currentDailyAttenList?.Where(x => x.AttendCode == Convert.ToDateTime(dt).Date)?.Select(x => x.UDAType2)?.FirstOrDefault() != "---")
                                                            {
                                                                fieldName = fieldName + "/" + currentDailyAttenList?.Where(x => x.AttendCode == Convert.ToDateTime(dt).Date)?.Select(x => x.UDAType2)?.FirstOrDefault();

                                                            }
                                                        }

                                                        else if (strmacroName.Contains("@@PREVDTYPE"))
                                                        {
                                                            fieldName = prevDailyAttenListForOldDaType?.Where(x => x.AttendCode == Convert.ToDateTime(dtPrev).Date)?.Select(x => x.UDAType1)?.FirstOrDefault();
                                                            if (!string.IsNullOrEmpty(prevDailyAttenListForOldDaType?.Where(x => x.AttendCode == Convert.ToDateTime(dtPrev).Date)?.Select(x => x.UDAType2)?.FirstOrDefault()) && prevDailyAttenListForOldDaType?.Where(x => x.AttendCode == Convert.ToDateTime(dtPrev).Date)?.Select(x => x.UDAType2)?.FirstOrDefault() != "---")
                                                            {
                                                                fieldName = fieldName + "/" + prevDailyAttenListForOldDaType?.Where(x => x.AttendCode == Convert.ToDateTime(dtPrev).Date)?.Select(x => x.UDAType2)?.FirstOrDefault();
                                                            }
                                                        }
                                                        else if (strmacroName.Contains("@@OLDDATYPE1") || strmacroName.Contains("@@PREVOLDDATYPE1"))
                                                        {
                                                            if (strmacroName.Contains("@@PREV"))
                                                            {
                                                                fieldName = prevDailyAttenListForOldDaType?.Where(x => x.AttendCode == Convert.ToDateTime(dtPrev).Date)?.Select(x => x.OldDaType1)?.FirstOrDefault();
                                                            }
                                                            else
                                                            {
                                                                fieldName = currentDailyAttenList?.Where(x => x.AttendCode == Convert.ToDateTime(dt).Date)?.Select(x => x.OldDaType1)?.FirstOrDefault();
                                                            }

                                                        }
                                                        else if (strmacroName.Contains("@@OLDDATYPE2") || strmacroName.Contains("@@PREVOLDDATYPE2"))
                                                        {
                                                            if (strmacroName.Contains("@@PREV"))
                                                            {
                                                                fieldName = prevDailyAttenListForOldDaType?.Where(x => x.AttendCode == Convert.ToDateTime(dtPrev).Date)?.Select(x => x.OldDaType2)?.FirstOrDefault();
                                                            }
                                                            else
                                                            {
                                                                fieldName = currentDailyAttenList?.Where(x => x.AttendCode == Convert.ToDateTime(dt).Date)?.Select(x => x.OldDaType2)?.FirstOrDefault();
                                                            }

                                                        }
                                                        else
                                                        {
                                                            // Any other attendance macro names a DailyAtten
                                                            // property. "@@AT_5" reads property "AT", and
                                                            // "@@PREVAF_3" reads "AF" from the previous month.
                                                            // The lookup is by reflection and respects case, so
                                                            // property names must be upper case. With no
                                                            // attendance row for the day, the result is empty.
                                                            try
                                                            {
                                                                if (strmacroName.Contains("@@PREV"))
                                                                {
                                                                    fieldName = prevDailyAttenListForOldDaType?.Where(x => x.AttendCode == Convert.ToDateTime(dtPrev).Date).ToList().Count > 0 ? Convert.ToString(prevDailyAttenListForOldDaType?.Where(x => x.AttendCode == Convert.ToDateTime(dtPrev).Date).ToList()[0].GetType().GetProperty(word.Split('_')[0].ToUpper().Replace("@@PREV", "").ToUpper()).GetValue(prevDailyAttenListForOldDaType?.Where(x => x.AttendCode == Convert.ToDateTime(dtPrev).Date).ToList()[0], null)) : string.Empty;
                                                                }
                                                                else
                                                                {
                                                                    fieldName = currentDailyAttenList?.Where(x => x.AttendCode == Convert.ToDateTime(dt).Date).ToList().Count > 0 ? Convert.ToString(currentDailyAttenList?.Where(x => x.AttendCode == Convert.ToDateTime(dt).Date).ToList()[0].GetType().GetProperty(word.Split('_')[0].Replace("@@", "").ToUpper()).GetValue(currentDailyAttenList?.Where(x => x.AttendCode == Convert.ToDateTime(dt).Date).ToList()[0], null)) : string.Empty;
                                                                }
                                                            }
                                                            catch (Exception ex) { }
                                                        }
                                                        // Empty results become "-" for day-type macros and
                                                        // "0" for the rest, so day cells are never left
                                                        // empty.
                                                        if (!string.IsNullOrEmpty(fieldName))
                                                        {
                                                            xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, fieldName);
                                                        }
                                                        else
                                                        {
                                                            if (strmacroName.Contains("DTYPE") || strmacroName.Contains("OLDDATYPE"))
                                                            {
                                                                xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, "-");
                                                            }
                                                            else
                                                            {
                                                                xmlItem.ChildNodes[0].InnerText = genMacro.Replace(word, "0");
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // genMacro is updated after every word, so the next
                                            // word's replacement starts from the text already
                                            // filled.
                                            genMacro = xmlItem.ChildNodes[0].InnerText;
                                        }
                                        // Text holding a line break is moved into a CDATA section.
                                        // InnerText set to null first clears the Data element's
                                        // children so that the CDATA becomes its only child.
                                        if (xmlItem.ChildNodes[0].InnerText.IndexOf("\n") != -1)
                                        {
                                            XmlCDataSection cDataSection = xdoc.CreateCDataSection(xmlItem.ChildNodes[0].InnerText);
                                            xmlItem.ChildNodes[0].InnerText = null;
                                            xmlItem.ChildNodes[0].AppendChild(cDataSection);
                                        }
                                        // A macro that no source could fill clears the whole cell,
                                        // including any plain text next to it.
                                        if (xmlItem.ChildNodes[0].InnerText.Contains("@@"))
                                        {
                                            xmlItem.ChildNodes[0].InnerText = "";
                                        }
                                    }

                                }
                                // Because aNodes is live, the inserted row takes index rNo + 1,
                                // and rNo++ makes the next clone go directly below it. With rNo at
                                // 4, the first salary row's two template rows land at 5 and 6, and
                                // the next row's at 7 and 8.
                                tNode.InsertAfter(tempCloneNode, aNodes[rNo]);
                                rNo++;
                            }
                        }
                    }


                    // Each Table's ss:ExpandedRowCount is raised to the number of its child nodes
                    // when that is larger, so the declared count covers the inserted rows. Every
                    // Table must carry this attribute, or reading its Value throws and the outer
                    // catch returns false.
                    foreach (XmlNode xNode in xdoc.DocumentElement.GetElementsByTagName("Table"))
                    {
                        double dRowCountAttr = 0, dRowCountChild = 0;
                        double.TryParse(xNode.Attributes.GetNamedItem("ss:ExpandedRowCount").Value, out dRowCountAttr);
                        double.TryParse(Convert.ToString(xNode.ChildNodes.Count), out dRowCountChild);
                        xNode.Attributes.GetNamedItem("ss:ExpandedRowCount").Value = dRowCountAttr > dRowCountChild ? dRowCountAttr.ToString() : dRowCountChild.ToString();
                    }

                    // The output folder is created when missing. downPath is joined to fileName
                    // without a separator, so it must end with one.
                    if (!Directory.Exists(downPath))
                        Directory.CreateDirectory(downPath);

                    if (objXLBuilder.includeWPSCoverPage)
                    {
                        if (!String.IsNullOrEmpty(objXLBuilder.totMacro))
                        {
                            totAmount = dtable.AsEnumerable().Sum(x => Convert.ToDouble(x[objXLBuilder.totMacro]));

                            var objAppSetUpManager = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
                            string strRupeeName = "", strPaisaName = "";
                            int currencyId = 0;
                            // The words use the currency named by the DefaultCurrency setup value.
                            // A missing, zero or unknown id converts with currency id 0 and empty
                            // unit names.
                            string defaultCurrency = objAppSetUpManager.GetItem("Masters", "DefaultCurrency")?.SetupValue;
                            if (!string.IsNullOrEmpty(defaultCurrency))
                            {
                                if (Convert.ToInt32(defaultCurrency) > 0)
                                {
                                    Currency objCurrency = lstCurrency != null ? lstCurrency.Where(x => x.CurrencyId == Convert.ToInt32(defaultCurrency)).FirstOrDefault() : null;
                                    if (objCurrency != null)
                                    {
                                        strRupeeName = objCurrency.RupeeUnitName;
                                        strPaisaName = objCurrency.PaisaUnitName;
                                        currencyId = objCurrency.CurrencyId;
                                    }
                                }
                            }
                            totAmountInWords = SylaTec.CommonFunctions.ConvertNumberToWord(currencyId, totAmount, strRupeeName, strPaisaName);
                        }

                        // The WPS file name is "SIF_", the sponsor's PayerEID, its
                        // PayerBankShortName and the generation time as yyyyMMdd_HHmm, followed by
                        // ".xls".
                        fileName = "SIF_" + Convert.ToString(sponsor.PayerEID) + "_" + sponsor.PayerBankShortName + "_" + SylaTec.CommonFunctions.FormatDate(DateTime.Now, "yyyyMMdd_HHmm") + ".xls";
                        recordCount = dtable.AsEnumerable().Count();
                        if (objXLBuilder.macroList != null && objXLBuilder.macroList.Count > 0)
                        {
                            // Repeated macro names are dropped first, so each name is added to dic
                            // only once by this loop.
                            objXLBuilder.macroList = objXLBuilder.macroList.Distinct().ToList();
                            foreach (string strWPSCoverMacro in objXLBuilder.macroList)
                            {
                                if (strWPSCoverMacro.ToLower() == "@@amt")
                                {
                                    objXLBuilder.dic.Add(strWPSCoverMacro, totAmount.ToString("F"));
                                }
                                else if (strWPSCoverMacro.ToLower() == "@@amtword")
                                {
                                    objXLBuilder.dic.Add(strWPSCoverMacro, totAmountInWords);
                                }
                                else if (strWPSCoverMacro.ToLower() == "@@mnthyear")
                                {
                                    // The month-year name loses " - " and is upper-cased.
                                    objXLBuilder.dic.Add(strWPSCoverMacro, SylaTec.CommonFunctions.GetMonthYearName(objXLBuilder.objReportFilters.fromMnth_year, "MMM").Replace(" - ", "").ToUpper());
                                }
                                else if (strWPSCoverMacro.ToLower() == "@@filename")
                                {
                                    // Every "xls" in the file name is replaced, so the listed name
                                    // ends in ".csv".
                                    objXLBuilder.dic.Add(strWPSCoverMacro, fileName.Replace("xls", "csv"));
                                }
                                else if (strWPSCoverMacro.ToLower() == "@@date")
                                {
                                    objXLBuilder.dic.Add(strWPSCoverMacro, SylaTec.CommonFunctions.FormatDate(DateTime.Now, "ddMMMyyyy").ToUpper());
                                }
                                else if (strWPSCoverMacro.ToLower() == "@@recordcount")
                                {
                                    objXLBuilder.dic.Add(strWPSCoverMacro, recordCount.ToString());
                                }
                                else if (strWPSCoverMacro.ToLower() == "@@refno")
                                {
                                    objXLBuilder.dic.Add(strWPSCoverMacro, objXLBuilder.refNo);
                                }
                                else if (strWPSCoverMacro.ToLower().Replace("@@", "") != "")
                                {
                                    try
                                    {
                                        fieldName = lstDept?.Where(x => x.MacroName.ToLower() == strWPSCoverMacro.ToLower())?.FirstOrDefault()?.FieldName;
                                        objXLBuilder.dic.Add(strWPSCoverMacro, Convert.ToString(sponsor.GetType().GetProperty(fieldName).GetValue(sponsor, null)));
                                    }
                                    catch
                                    {
                                        objXLBuilder.dic.Add(strWPSCoverMacro, "");
                                    }
                                }
                            }
                        }
                    }
                    // An existing file with the same name is deleted, then the whole document's
                    // markup is written in a single write.
                    if (File.Exists(downPath + fileName))
                        File.Delete(downPath + fileName);

                    using (StreamWriter wtr = new StreamWriter(downPath + fileName))
                    {
                        wtr.Write(xdoc.InnerXml.ToString()); isFileGenerated = true;
                    }
                    return isFileGenerated;
                }
                else
                {
                    // Nothing is written on this path, and the caller gets the message through
                    // msg.
                    msg = "Record not found"; return false;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged under the type named by MYNAMESPACE, and the caller only
                // sees false, with msg unchanged.
                Type type = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot generate XL document.", ex, type, SylaTec.ExceptionHandler.ExceptionType.Error);
                return false;
            }
        }

        /// <summary>
        /// Replaces a macro in cell XML without regard to case, writing the value XML-escaped.
        /// </summary>
        private static string ReplaceHeaderMacro(string xml, string macroName, string value)
        {
            // The value is escaped because it goes into cell markup: "A&B" becomes "A&amp;B". A
            // null value inserts nothing.
            string escaped = System.Security.SecurityElement.Escape(value ?? string.Empty);
            // The match evaluator returns the escaped value literally, so a '$' in the value is
            // not read as a substitution pattern. Regex.Escape makes the macro name match
            // literally too.
            return Regex.Replace(xml, Regex.Escape(macroName), m => escaped, RegexOptions.IgnoreCase);
        }
    }
    #endregion    
}
