/*
 * Fills the placeholder rows of a spreadsheet XML template with report data and writes the result
 * as tab-separated text. GenerateCSVFile loads the template and cuts out the lowest block of rows
 * whose text holds "@@" placeholders. It passes those placeholder names to GetCommonData, which
 * fills data tables, macro lists, attendance lists and salary months through ref parameters. Each
 * data row is then paired with each template row in top-to-bottom order, and every recognised
 * placeholder cell adds one value plus a tab to a shared StringBuilder. The builder, not the XML
 * document, is what gets saved under downPath plus fileName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml;
using System.IO;
using System.Text;
using SpinePayCommon.BO;
using DraroTro.BO;
using System.Data;
using SylaTec;
using Microsoft.VisualBasic;
using DraroTro.BO.Attend;
using DraroTro.BO.Salary;
using Newtonsoft.Json;
using RestSharp;

namespace DaldeNix.BLL.ReportWriter
{
    public partial class XLBuilderManager
    {
        public bool GenerateCSVFile(ReportFilters objReportFilters, StandardFilters objStandardFilters, string tempPath, string downPath, bool includeSalary, bool includeStructure, bool includeAttendence, bool includeFNF, string maxSrNo, string totMacro,ref string msg, ref string fileName)
        {
            try
            {
                // spoolCount counts processed data rows and feeds @@SRNO, so the first data row
                // gets serial 1.
                int REcords = 0, spoolCount = 0, spoolCountNew = 0;
                XmlNode clonedRow = null;
                List<XmlNode> clonedRows = new List<XmlNode>();
                string fieldName = "";
                List<string> sBetwean = new List<string>();
                bool flagForSuccess = false;
                // dt and dtPrev hold attendance-period dates; they are reset for each data row and
                // replaced by GetDate results in the attendance branch.
                DateTime? dt = new DateTime(), dtPrev = new DateTime();
                List<MacroMaster> listMacro = new List<MacroMaster>();
                List<MacroMaster> listAmtInWords = new List<MacroMaster>();
                List<MacroMaster> listDateTimeColumn = new List<MacroMaster>();

                System.Data.DataTable dataSource = new System.Data.DataTable(), empDt = new System.Data.DataTable();
                List<DraroTro.BO.Attend.DailyAtten> objattDailyAttens = new List<DraroTro.BO.Attend.DailyAtten>();
                List<DraroTro.BO.Attend.DailyAtten> objattPrevDailyAttens = new List<DraroTro.BO.Attend.DailyAtten>();
                DraroTro.BO.Salary.SalaryMonth objSMT = new DraroTro.BO.Salary.SalaryMonth(), objSMP = new DraroTro.BO.Salary.SalaryMonth();
                List<MacroMaster> listRepMacroMasterO = new List<MacroMaster>();
                Company objCompany = new Company();
                List<DraroTro.BO.Salary.ConstantMaster> listConstant = new List<DraroTro.BO.Salary.ConstantMaster>();
                List<DraroTro.BO.Currency> listCur = new List<DraroTro.BO.Currency>();
                DraroTro.BO.Currency objCur = new DraroTro.BO.Currency();
                DraroTro.BO.Sponsor objS = new DraroTro.BO.Sponsor();
                // sb accumulates the whole output; nothing is written to disk until every data row
                // has been rendered.
                StringBuilder sb = new StringBuilder();
                List<DraroTro.BO.Bank> listBanks = new List<DraroTro.BO.Bank>();
                try {
                    int p_returnMonth = 0, p_returnyear = 0;
                    // Computed here from a freshly constructed SalaryMonth, so these values are
                    // recomputed once GetCommonData has filled objSMT.
                    p_returnMonth = (objSMT.mnth - 1 == 0) ? 12 : objSMT.mnth - 1;
                    p_returnyear = (objSMT.mnth - 1 == 0) ? objSMT.year - 1 : objSMT.year;

                    XmlDocument doc = new XmlDocument();
                    doc.Load(tempPath);
                    XmlDocument doc2 = doc;
                    // GetElementsByTagName returns a live list, so removing a Row from the
                    // document shrinks records immediately.
                    var records = doc.DocumentElement.GetElementsByTagName("Row");

                    REcords = 0;
                    bool isSpoolRow = false;
                    // Scanning from the last row upward means removing the current row leaves
                    // lower indices unchanged. Rows without "@@" are skipped until the first
                    // placeholder row is found. After that, the first row without "@@" ends the
                    // scan, so only the lowest contiguous block of placeholder rows is taken. For
                    // example, with rows header, @@A, @@B, footer, the footer is skipped, @@B and
                    // @@A are taken, and the header stops the loop.
                    for (var i = records.Count - 1; i >= 0; i--)
                    {
                        // An exception while inspecting one row is swallowed, and the scan moves
                        // on to the next row up.
                        try
                        {
                            if (isSpoolRow && !records[i].InnerText.Contains("@@")) break;
                            for (var j = 0; j < records[i].ChildNodes.Count; j++)
                            {
                                for (var k = 0; k < records[i].ChildNodes[j].ChildNodes.Count; k++)
                                {
                                    // A cell whose child text holds "@@" marks the whole row as a
                                    // template: the row is cloned into clonedRows and detached
                                    // from the document.
                                    if ((records[i].ChildNodes[j].ChildNodes[k].InnerText.Contains("@@")))
                                    {
                                        isSpoolRow = true;
                                        clonedRow = records[i].Clone();
                                        clonedRows.Add(clonedRow);
                                        REcords = i;
                                        records[i].ParentNode.RemoveChild(records[i]);
                                        spoolCountNew = i - 1;
                                    }
                                }
                            }
                        }
                        catch (Exception ex) { }
                    }

                   

                    // Only the first child of each cell is inspected. Its placeholder text,
                    // lower-cased, goes into sBetwean, which GetCommonData receives as the list of
                    // requested placeholders.
                    foreach (XmlNode item in clonedRows)
                    {
                        foreach (XmlElement subItem in item)
                        {
                            if (subItem.HasChildNodes && subItem.ChildNodes[0].InnerText.Contains("@@"))
                            {
                                sBetwean.Add(subItem.ChildNodes[0].InnerText.ToLower());
                            }
                        }
                    }
                    
                    // GetCommonData fills every ref argument, and all lookups below read from
                    // these results.
                    GetCommonData(objReportFilters, objStandardFilters, sBetwean, new List<string>(), includeSalary, includeStructure, includeAttendence, includeFNF, ref msg, ref listRepMacroMasterO, ref listDateTimeColumn, ref listMacro ,ref dataSource, ref empDt, ref listConstant, ref objCompany, ref objattDailyAttens, ref objattPrevDailyAttens, ref listCur, ref objSMT, ref objSMP, ref listAmtInWords, ref objS, ref listBanks);

                    // The previous month wraps across the year: month 1 of year Y gives month 12
                    // of year Y-1, and any other month just subtracts one. These values feed the
                    // dtPrev lookup in the attendance branch.
                    p_returnMonth = (objSMT.mnth - 1 == 0) ? 12 : objSMT.mnth - 1;
                    p_returnyear = (objSMT.mnth - 1 == 0) ? objSMT.year - 1 : objSMT.year;

                    if (empDt == null || dataSource == null || objCompany == null || empDt.Rows.Count==0 || dataSource.Rows.Count == 0)
                    {
                        msg = "Record not found";
                        return false;
                    }

                    if (clonedRows != null && clonedRows.Count > 0)
                    { 

                        // Rows were collected bottom-up, so reversing restores the template's
                        // top-to-bottom order for each output block.
                        clonedRows.Reverse();
                     

                        // Each data row produces one output line per template row; two data rows
                        // and three template rows give six lines.
                        foreach (DataRow empData in dataSource.Rows)
                        {
                            spoolCount++;


                            // Both dates start from the salary months' DTFrom for every data row,
                            // and the attendance branch may overwrite them.
                            dt = objSMT.DTFrom;
                            dtPrev = objSMP.DTFrom;
                            foreach (XmlNode item in clonedRows)
                            {
                                // Cloning leaves the stored template untouched, so the numeric
                                // cell replacement below changes only this copy.
                                XmlNode clonedXmlNode = item.Clone();
                                int firstnodeIdx = records.Count - 1;
                                XmlNode parentNode = records[firstnodeIdx].ParentNode;
                                foreach (XmlElement cell in clonedXmlNode)
                                {
                                    // Cells without children, and cells whose text matches no
                                    // branch, add nothing, not even a tab. Fixed text in a
                                    // template row is therefore not written.
                                    if (cell.HasChildNodes)
                                    {
                                        if (cell.ChildNodes[0].InnerText.ToUpper() == "@@SRNO")
                                        {
                                            // With maxSrNo empty, the plain count is written, and
                                            // with "0" the column is blank. Otherwise the count is
                                            // zero-padded to maxSrNo digits and blanked once it
                                            // reaches 10 to that power. For example, with "3", row
                                            // 7 gives "007", row 999 gives "999" and row 1000
                                            // gives "".
                                            sb.Append(string.IsNullOrEmpty(maxSrNo) ? Convert.ToString(spoolCount) : ((Convert.ToInt32(maxSrNo) == 0) ? "" : (Convert.ToInt32(Convert.ToString(spoolCount).PadLeft(Convert.ToInt32(maxSrNo), '0')) >= Convert.ToInt32("1".PadRight(Convert.ToInt32(maxSrNo) + 1, '0')) ? "" : Convert.ToString(spoolCount).PadLeft(Convert.ToInt32(maxSrNo), '0'))));
                                            sb.Append("\t");
                                        }
                                        else if (cell.ChildNodes[0].InnerText.ToUpper() == "@@DATE")
                                        {
                                            // Uses the current system date, not the salary period.
                                            sb.Append(CommonFunctions.FormatDate(System.DateTime.Now, CommonFunctions.dateFormatNo));
                                            sb.Append("\t");
                                        }
                                        else if (cell.ChildNodes[0].InnerText.ToUpper() == "@@SALARYMONTH")
                                        {
                                            sb.Append(CommonFunctions.GetMonthYearName(Convert.ToInt32(empData["mnth_year"]+""), "MMM"));
                                            sb.Append("\t");
                                        }
                                        else if (cell.ChildNodes[0].InnerText.ToUpper() == "@@NOTES")
                                        {
                                            // When includeStructure is set the notes column is
                                            // written empty.
                                            sb.Append(includeStructure ? "" : Convert.ToString(empData["Notes"]));
                                            sb.Append("\t");
                                        }
                                        else if (listRepMacroMasterO.Where(x => x.MacroName.ToUpper() == cell.ChildNodes[0].InnerText.ToUpper()).Count() > 0)
                                        {
                                            if (cell.ChildNodes[0].InnerText.ToUpper().Contains("AmtInWords".ToUpper()))
                                            {
                                                // The currency comes from the first empDt row with
                                                // the same mnth_year. A missing or non-positive id
                                                // falls back to 1, because a null int? compared with
                                                // 0 is false.
                                                int? currencyId = empDt?.AsEnumerable()?.Where(y => Convert.ToInt32(Conversion.Val(y["mnth_year"] + "")) == Convert.ToInt32(empData["mnth_year"]))?.Select(y => Convert.ToInt32(Conversion.Val(y["CurrencyId"] + "")))?.FirstOrDefault();
                                                currencyId = currencyId > 0 ? currencyId : 1;
                                                objCur = listCur?.Where(x => x.CurrencyId == currencyId)?.FirstOrDefault();
                                                // The field name is the stored one with the
                                                // upper-case suffix "_AMTINWORDS" removed, so
                                                // "NETPAY_AMTINWORDS" becomes "NETPAY". Replace
                                                // matches that suffix case-sensitively.
                                                fieldName = listAmtInWords.Where(x => x.MacroName.ToUpper() == cell.ChildNodes[0].InnerText.ToUpper()).Select(x => x.FieldName).FirstOrDefault().ToString().Replace("_AmtInWords".ToUpper(), "");
                                                // A zero amount gets "Zero " in front of whatever
                                                // ConvertNumberToWord returns. A currency that isn't
                                                // found passes id 0 and null unit names.
                                                sb.Append(Convert.ToDecimal(empData[fieldName]) == 0 ? "Zero " + CommonFunctions.ConvertNumberToWord(objCur?.CurrencyId ?? 0, Convert.ToDouble(empData[fieldName]), objCur?.RupeeUnitName, objCur?.PaisaUnitName) : CommonFunctions.ConvertNumberToWord(objCur?.CurrencyId ?? 0, Convert.ToDouble(empData[fieldName]), objCur?.RupeeUnitName, objCur?.PaisaUnitName));
                                                sb.Append("\t");
                                            }
                                            else
                                            {
                                                fieldName = listAmtInWords.Where(x => x.MacroName.ToUpper() == cell.ChildNodes[0].InnerText.ToUpper()).Select(x => x.FieldName).FirstOrDefault();
                                                // FieldTypeId 12 is written as a formatted date and
                                                // 11 as a number; any other type is written as its
                                                // raw string.
                                                if (listAmtInWords.Where(x => x.MacroName.ToUpper() == cell.ChildNodes[0].InnerText.ToUpper()).Select(x => x.FieldTypeId).FirstOrDefault() == 12)
                                                {
                                                    sb.Append(Convert.ToString(CommonFunctions.FormatDate(Convert.ToDateTime(empData[fieldName]), CommonFunctions.dateFormatNo)));
                                                    sb.Append("\t");
                                                }
                                                else if (listAmtInWords.Where(x => x.MacroName.ToUpper() == cell.ChildNodes[0].InnerText.ToUpper()).Select(x => x.FieldTypeId).FirstOrDefault() == 11)
                                                {
                                                    XmlDocument xdoc = new XmlDocument();
                                                    // For a number field, the cloned cell's content is
                                                    // swapped for a spreadsheet Data element typed
                                                    // Number. This changes only the cloned XML node,
                                                    // while the text output gets the same value through
                                                    // Convert.ToString.
                                                    xdoc.LoadXml($"<Data ss:Type='Number' m='data' xmlns:ss='urn:schemas-microsoft-com:office:spreadsheet' xmlns='urn:schemas-microsoft-com:office:spreadsheet'>{Convert.ToDouble(empData[fieldName])}</Data>");
                                                    XmlNode newNode = cell.OwnerDocument.ImportNode(xdoc.DocumentElement, true);
                                                    cell.ReplaceChild(newNode, cell.ChildNodes[0]);
                                                    sb.Append(Convert.ToString(Convert.ToDouble(empData[fieldName])));
                                                    sb.Append("\t");
                                                }
                                                else
                                                {
                                                    sb.Append(Convert.ToString(empData[fieldName]));
                                                    sb.Append("\t");
                                                }
                                            }
                                        }
                                        else if (listDateTimeColumn.Where(x => x.MacroName.ToUpper() == cell.ChildNodes[0].InnerText.ToUpper()).Count() > 0)
                                        {
                                            // The branch is chosen by listDateTimeColumn, but the
                                            // name and type again come from listAmtInWords.
                                            fieldName = listAmtInWords.Where(x => x.MacroName.ToUpper() == cell.ChildNodes[0].InnerText.ToUpper()).Select(x => x.FieldName).FirstOrDefault();
                                            if (listAmtInWords.Where(x => x.MacroName.ToUpper() == cell.ChildNodes[0].InnerText.ToUpper()).Select(x => x.FieldTypeId).FirstOrDefault() == 12)
                                            {
                                                // Date values come from empDt's declaration rows:
                                                // the first row whose column_name equals the field
                                                // name supplies declaration_value.
                                                sb.Append(CommonFunctions.FormatDate(Convert.ToDateTime(empDt.AsEnumerable().Where(y => y["column_name"].ToString() == fieldName).Select(x => Convert.ToString(x["declaration_value"])).FirstOrDefault()), CommonFunctions.dateFormatNo));
                                                sb.Append("\t");
                                                if (cell.ChildNodes[0].InnerText == "01-Jan-1900")
                                                {
                                                    cell.ChildNodes[0].InnerText = "";
                                                }
                                            }
                                            else if ((fieldName.ToLower() == "sex" || fieldName.ToLower() == "marital_status") || fieldName.ToLower() == "empstatus")
                                            {
                                                // Stored values are keys of the form
                                                // ItemId_ItemIndex, so "4_2" matches the constant
                                                // with ItemId 4 and ItemIndex 2 and writes its
                                                // ItemText. When nothing matches, Append receives
                                                // null and adds nothing before the tab.
                                                sb.Append( listConstant.Where(x => x.ItemId + "_" + x.ItemIndex == empData[fieldName].ToString()).Select(y => y.ItemText).FirstOrDefault());
                                                sb.Append("\t");
                                            }
                                            else
                                            {
                                                // For other fields, the declaration_value of the
                                                // first empDt row whose column_name matches is
                                                // written as text.
                                                sb.Append(empDt.AsEnumerable().Where(y => y["column_name"].ToString() == fieldName).Select(x => Convert.ToString(x["declaration_value"])).FirstOrDefault());
                                                sb.Append("\t");
                                            }
                                        }
                                        else if (cell.ChildNodes[0].InnerText.ToUpper().Contains("@@dtype".ToUpper()) || cell.ChildNodes[0].InnerText.ToUpper().Contains("@@prevdtype".ToUpper()) || cell.ChildNodes[0].InnerText.ToUpper().Contains("@@at".ToUpper()) || cell.ChildNodes[0].InnerText.ToUpper().Contains("@@af".ToUpper()) || cell.ChildNodes[0].InnerText.ToUpper().Contains("@@OldDaType".ToUpper()) || cell.ChildNodes[0].InnerText.ToUpper().Contains("@@PrevOldDaType".ToUpper()))
                                        {
                                            List<DailyAtten> atten = objattDailyAttens?.Where(x => x.CompanyId == Convert.ToInt32(cell.ChildNodes[0].InnerText.Split('_')[1])).ToList();
                                            List<DailyAtten> prevatten = objattPrevDailyAttens?.Where(x => x.CompanyId == Convert.ToInt32(cell.ChildNodes[0].InnerText.Split('_')[1])).ToList();
                                            if (atten != null)
                                            {
                                                int forCompanId = Convert.ToInt32(cell.ChildNodes[0].InnerText.Split('_')[1]);

                                                // Both dates come from GetDate for the same company.
                                                // dt covers the report's starting month, and dtPrev
                                                // covers the month before the salary month. If
                                                // neither has a value the cell writes nothing, which
                                                // shifts the later columns on that line left.
                                                dt = GetDate(forCompanId, objReportFilters.fromMnth_year, CommonFunctions.GetStartDateOfMonth(objReportFilters.fromMnth_year), CommonFunctions.GetLastDateOfMonth(objReportFilters.fromMnth_year));
                                                dtPrev = GetDate(forCompanId, CommonFunctions.MonthYear(p_returnyear, p_returnMonth), CommonFunctions.GetStartDateOfMonth(CommonFunctions.MonthYear(p_returnyear, p_returnMonth)), CommonFunctions.GetLastDateOfMonth(CommonFunctions.MonthYear(p_returnyear, p_returnMonth)));

                                                if (dt.HasValue || dtPrev.HasValue)
                                                {
                                                    fieldName = cell.ChildNodes[0].InnerText;
                                                    // The week-1 UDAType1 is the base value. When week 2
                                                    // has a UDAType2 and week 1's UDAType2 is not "---",
                                                    // week 2's UDAType2 is added after a slash, so "P"
                                                    // and "H" give "P/H".
                                                    if (cell.ChildNodes[0].InnerText.ToUpper().Contains("@@dtype".ToUpper()))
                                                    {
                                                        fieldName = atten?.Where(x => x.WeekNo == 1).Select(x => x.UDAType1).FirstOrDefault();
                                                        if (!String.IsNullOrEmpty(atten?.Where(x => x.WeekNo == 2)?.Select(x => x.UDAType2).FirstOrDefault()) && atten?.Where(x => x.WeekNo == 1).Select(x => x.UDAType2).FirstOrDefault() != "---")
                                                        {
                                                            fieldName = fieldName + "/" + atten?.Where(x => x.WeekNo == 2).Select(x => x.UDAType2).FirstOrDefault();
                                                        }
                                                    }
                                                    else if (cell.ChildNodes[0].InnerText.ToUpper().Contains("@@prevdtype".ToUpper()))
                                                    {
                                                        // Same rule as above, read from the previous month's
                                                        // attendance list.
                                                        fieldName = prevatten?.Where(x => x.WeekNo == 1).Select(x => x.UDAType1).FirstOrDefault();
                                                        if (!String.IsNullOrEmpty(prevatten?.Where(x => x.WeekNo == 2)?.Select(x => x.UDAType2).FirstOrDefault()) && prevatten?.Where(x => x.WeekNo == 1).Select(x => x.UDAType2).FirstOrDefault() != "---")
                                                        {
                                                            fieldName = fieldName + "/" + prevatten?.Where(x => x.WeekNo == 2).Select(x => x.UDAType2).FirstOrDefault();
                                                        }
                                                    }
                                                    else if (cell.ChildNodes[0].InnerText.ToUpper().Contains("@@olddatype1".ToUpper()) || cell.ChildNodes[0].InnerText.ToUpper().Contains("@@PrevOldDaType1".ToUpper()))
                                                    {
                                                        // The "@@prev" test picks prevatten for the
                                                        // previous-month placeholder and atten otherwise;
                                                        // only the week-1 record is read.
                                                        if (cell.ChildNodes[0].InnerText.ToUpper().Contains("@@prev".ToUpper()))
                                                        {
                                                            fieldName = prevatten?.Where(x => x.WeekNo == 1).Select(x => x.OldDaType1).FirstOrDefault();
                                                        }
                                                        else
                                                        {

                                                            fieldName = atten?.Where(x => x.WeekNo == 1).Select(x => x.OldDaType1).FirstOrDefault();
                                                        }
                                                    }
                                                    else if (cell.ChildNodes[0].InnerText.ToUpper().Contains("@@olddatype2".ToUpper()) || cell.ChildNodes[0].InnerText.ToUpper().Contains("@@PrevOlddatype2".ToUpper()))
                                                    {
                                                        if (cell.ChildNodes[0].InnerText.ToUpper().Contains("@@prev".ToUpper()))
                                                        {
                                                            fieldName = prevatten?.Where(x => x.WeekNo == 1).Select(x => x.OldDaType2).FirstOrDefault();
                                                        }
                                                        else
                                                        {
                                                            fieldName = atten?.Where(x => x.WeekNo == 1).Select(x => x.OldDaType2).FirstOrDefault();
                                                        }
                                                    }
                                                    else
                                                    {
                                                        try
                                                        {
                                                            // Any other placeholder names a DailyAtten property:
                                                            // the text before the first underscore, without "@@"
                                                            // and upper-cased. For example, "@@at_3" reads
                                                            // property AT from the first week-1 record. If that
                                                            // fails, the swallowed exception leaves fieldName
                                                            // holding the raw placeholder text, which is then
                                                            // written.
                                                            fieldName = Convert.ToString(atten.Where(x => x.WeekNo == 1).ToList()[0].GetType().GetProperty(cell.ChildNodes[0].InnerText.Split('_')[0].Replace("@@", "").ToUpper()).GetValue(atten.Where(x => x.WeekNo == 1).ToList()[0]));
                                                        }
                                                        catch (Exception ex) { }
                                                    }

                                                    // Empty or null results are written as "-" so the
                                                    // column keeps its position.
                                                    if (!String.IsNullOrEmpty(fieldName))
                                                    {
                                                        sb.Append(fieldName);
                                                        sb.Append("\t");
                                                    }
                                                    else
                                                    {
                                                        sb.Append("-");
                                                        sb.Append("\t");
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // Each template row ends its own line, and the last value on a
                                // line is still followed by a tab.
                                sb.AppendLine();
                            }
                        }
                    }                    

                    // The target folder is created on demand.
                    if (!System.IO.Directory.Exists(downPath))
                        System.IO.Directory.CreateDirectory(downPath);

                    // The output path is downPath and fileName joined without a separator, so
                    // downPath must already end with one.
                    if (System.IO.File.Exists(downPath + fileName))
                        System.IO.File.Delete(downPath + fileName);

                    // Disposing the writer flushes the text, and the success flag is set only
                    // after the write has returned.
                    using (StreamWriter sw = new StreamWriter(downPath + fileName))
                    {
                        sw.Write(sb.ToString());
                        flagForSuccess = true;
                    }

                    return flagForSuccess;
                }
        
                catch(Exception ex)
                {
                    // throw; rethrows with the original stack trace intact.
                    throw;
                }
            }
            catch (Exception ex) { throw; }
        }

    }
}
