/*
 * Builds pieces of salary-structure output and checks salary formulas for SalaryStructureManager.
 * SetTabularBody appends the table cells for one macro row to a shared StringBuilder. It picks
 * between per-field values, raw dictionary values, and zero or blank placeholders.
 * BuildCTC_HTMLBlock renders a label-to-amount dictionary as a separate HTML table, with an
 * optional annual column. IsValidFormula first expands colon ranges through FormulaSeparator, then
 * writes the formula into a FarPoint spread cell and rejects it when the spread reports a name or
 * reference error. GetMultipleStructImportCol assembles the fixed and configured columns offered
 * when importing several structures at once.
 */
using FarPoint.Mvc.Spread;
using FarPoint.Web.Spread;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SylaTec;
using SpineDBHelper;
using SpineEssData;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using SpinePayCommon.DAL;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.DAL;
using DaldeNix.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using RestSharp;
using static DraroTro.BO.Salary.SalaryColumn;

namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {
        /// <summary>
        /// We will build Tabular HTML block using this method.
        /// </summary>
        private void SetTabularBody(List<MacroTemplates> macroTemplates, string macroName, string tag, bool tagToClose, StringBuilder sb,
           List<PageField> allPageFields, List<PageField> empPageFields, Dictionary<string, string> dicValues, bool isAmount = false)
        {
            // Nothing is appended unless templates exist and one has this macro. The template name
            // is lower-cased but macroName is not, so callers must pass macroName in lower case
            // for a match.
            if (macroTemplates != null)
            {
                if (macroTemplates.Any(x => x.MacroName.ToLower() == macroName))
                {
                    if (allPageFields != null && empPageFields != null)
                    {
                        foreach (PageField objPageField in allPageFields)
                        {
                            // Per-field mode writes one cell per column in allPageFields, so the
                            // row stays aligned with the header even where this employee lacks a
                            // field. dicValues must be non-null here, since TryGetValue is called
                            // on it.
                            var pageField = empPageFields.Where(x => x.FieldName == objPageField.FieldName).FirstOrDefault();
                            string strValue = string.Empty;
                            // A missing key leaves strValue null rather than empty.
                            dicValues.TryGetValue(objPageField.FieldName, out strValue);
                            var value = (dynamic)null;
                            // Amounts go through Conversion.Val, which reads only the leading
                            // number of the text. So "1200abc" becomes 1200, "1,200" becomes 1,
                            // and text that does not start with a number becomes 0.
                            if (isAmount)
                                value = Conversion.Val(strValue);
                            else
                                value = strValue;

                            if (pageField != null)
                                BuildCTC_HTMLTabularBlock(tag, tagToClose, sb, null, value);
                            else
                            {
                                // Fields the employee does not have get an empty cell. The
                                // exception is new_basic, which is still shown whenever the
                                // dictionary carries it.
                                if (dicValues.ContainsKey("new_basic") && objPageField.FieldName == "new_basic")
                                    BuildCTC_HTMLTabularBlock(tag, tagToClose, sb, null, value);
                                else
                                    sb.Append("<td></td>");
                            }
                        }
                    }
                    else if (allPageFields != null && dicValues != null)
                    {
                        // This branch is reached with no employee field list and writes only
                        // amount rows. A non-amount call in this case appends nothing at all.
                        if (isAmount)
                        {
                            foreach (PageField objPageField in allPageFields)
                            {
                                // Columns with no entry in dicValues get an empty cell so the row
                                // keeps its width.
                                if (dicValues.ContainsKey(objPageField.FieldName))
                                {
                                    string strValue = string.Empty;
                                    var value = (dynamic)null;
                                    value = Conversion.Val(dicValues[objPageField.FieldName]);
                                    BuildCTC_HTMLTabularBlock(tag, tagToClose, sb, null, value);
                                }
                                else
                                    sb.Append("<td></td>");
                            }
                        }
                    }
                    else
                    {
                        if (isAmount)
                        {
                            // Without a field list, a non-empty dictionary is written as one cell
                            // per entry in its enumeration order, so the caller must supply
                            // entries in column order.
                            if (dicValues != null && dicValues.Count > 0)
                            {
                                foreach (KeyValuePair<string, string> objPageField in dicValues)
                                {
                                    string strValue = string.Empty;
                                    var value = (dynamic)null;
                                    value = Conversion.Val(objPageField.Value);
                                    BuildCTC_HTMLTabularBlock(tag, tagToClose, sb, null, value);
                                }
                            }
                            else
                            {
                                // With no values, each known section is padded with right-aligned
                                // zero amounts, one per column in that section's count field, so
                                // the row still matches its header width. Unknown macros get a
                                // single empty cell instead.
                                if (macroName == "@@allowance")
                                {
                                    for (int i = 0; i < allowanceCnt; i++)
                                    {
                                        sb.Append("<td class='text-right'>");
                                        sb.Append(objSalarySlipDB.formatData(0, 11, "", false, 133));
                                        sb.Append("</td>");
                                    }
                                }
                                else if (macroName == "@@deduction")
                                {
                                    for (int i = 0; i < deductionCnt; i++)
                                    {
                                        sb.Append("<td class='text-right'>");
                                        sb.Append(objSalarySlipDB.formatData(0, 11, "", false, 133));
                                        sb.Append("</td>");
                                    }
                                }
                                else if (macroName == "@@variable")
                                {
                                    for (int i = 0; i < variableCnt; i++)
                                    {
                                        sb.Append("<td class='text-right'>");
                                        sb.Append(objSalarySlipDB.formatData(0, 11, "", false, 133));
                                        sb.Append("</td>");
                                    }
                                }
                                else if (macroName == "@@reimbursement")
                                {
                                    for (int i = 0; i < reimCnt; i++)
                                    {
                                        sb.Append("<td class='text-right'>");
                                        sb.Append(objSalarySlipDB.formatData(0, 11, "", false, 133));
                                        sb.Append("</td>");
                                    }
                                }
                                else
                                {
                                    sb.Append("<td></td>");
                                }
                            }
                        }
                        else
                        {
                            // Employee-detail rows with no data are padded with empDetailCnt blank
                            // cells. Every other case hands the whole dictionary, possibly null,
                            // to BuildCTC_HTMLTabularBlock as one value.
                            if (macroName == "@@emp_details" && dicValues == null)
                            {
                                for (int i = 0; i < empDetailCnt; i++)
                                {
                                    sb.Append("<td></td>");
                                }
                            }
                            else
                            {
                                BuildCTC_HTMLTabularBlock(tag, tagToClose, sb, null, dicValues);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// We will Validate the formula here.
        /// </summary>
        /// <param name="sp">Object of column intented for validating formula</param>
        /// <param name="col_code">Formula having col_code</param>
        /// <param name="formule">Reference variable for the formula</param>
        /// <param name="ErrMsg">Error message cannont validate the formula</param>
        public bool IsValidFormula(FarPoint.Mvc.Spread.FpSpread sp, string col_code, ref string formule, ref string ErrMsg)
        {
            bool result = true;
            try
            {
                // Ranges such as a1:a3 are expanded first, and the expanded text is written back
                // through the ref parameter even if later checks fail. An invalid range returns
                // false without setting ErrMsg.
                if (formule.Contains(":"))
                {
                    string strValue = FormulaSeparator(formule);
                    if (strValue == "") return false;
                    formule = strValue;
                }
                Regex regex1 = null;
                MatchCollection matcherC = null;
                // This counts column references: a letter from the class followed by one to three
                // digits, so "a1+d12" gives two matches.
                regex1 = new Regex(@"([a|d|v|s])([0-9]{1,3})", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
                matcherC = regex1.Matches(formule);
                if (matcherC.Count > 150)
                {
                    ErrMsg = "Only 150 allowance/deduction/variables are allowed.";
                    return false;
                }
                salarySpreadLoad(sp);
                // The code's digits give a zero-based row: "a5" becomes Val("5") - 1 = 4. The
                // first character picks the sheet column: a maps to 1, d to 3, v to 5 and s to 12.
                int salColidx = Convert.ToInt32(Conversion.Val(col_code.Substring(1).ToString()) - 1);
                string colSalaryType = string.Empty;
                colSalaryType = Convert.ToString(col_code.Substring(0, 1).ToString()).ToLower().Trim();
                String tempColvalue = String.Empty;

                // A prefix other than a, d, v or s writes no cell and leaves tempColvalue empty,
                // so the formula is reported valid.
                if (colSalaryType == "a")
                {
                    sp.Sheets[0].Cells[salColidx, 1].Formula = formule;
                    tempColvalue = Convert.ToString(sp.Sheets[0].Cells[salColidx, 1].Value);
                }
                else if (colSalaryType == "d")
                {
                    sp.Sheets[0].Cells[salColidx, 3].Formula = formule;
                    tempColvalue = Convert.ToString(sp.Sheets[0].Cells[salColidx, 3].Value);
                }
                else if (colSalaryType == "v")
                {
                    sp.Sheets[0].Cells[salColidx, 5].Formula = formule;
                    tempColvalue = Convert.ToString(sp.Sheets[0].Cells[salColidx, 5].Value);
                }
                else if (colSalaryType == "s")
                {
                    sp.Sheets[0].Cells[salColidx, 12].Formula = formule;
                    tempColvalue = Convert.ToString(sp.Sheets[0].Cells[salColidx, 12].Value);
                }
                // The spread evaluates the formula on assignment, and an unknown name or bad
                // reference shows up as one of these strings in the cell value. Any other value,
                // including other error strings, counts as valid.
                if (tempColvalue == "#NAME?" || tempColvalue == "#REF!")
                {
                    result = false;
                }
            }
            catch
            {
                // Any failure, such as an empty col_code breaking Substring, reaches the caller as
                // a plain Exception with no message.
                throw new Exception();
            }
            return result;
        }

        /// <summary>
        /// Building HTML block.
        /// </summary>
        private string BuildCTC_HTMLBlock(string pHeader, Dictionary<string, string> pDispalyData, string pTotalStyle = "",
            bool includeAnnually = false, Dictionary<string, string> dicAnnual = null)
        {
            try
            {
                // Null or empty data yields an empty string, so callers can concatenate blocks
                // without checking.
                if (pDispalyData == null)
                {
                    return string.Empty;
                }
                
                if (pDispalyData.Count == 0)
                {
                    return string.Empty;
                }
                
                var strBuilder = new StringBuilder();
                strBuilder.Append("<table class='invoice_CE'>");

                /*START: Header building*/
                if (pHeader != string.Empty)
                {
                    // Section headers get a real header row with amount-column headings.
                    // Allowances and Deductions keep their text in the first heading, while the
                    // other three section names leave it blank.
                    if (pHeader == "Allowances" || pHeader == "Deductions" || pHeader == "Variables" || pHeader == "reimbursement" || pHeader == "outside_payroll_benefits")
                    {
                        var richTableHeading = ((pHeader == "Variables") || (pHeader == "reimbursement") || (pHeader == "outside_payroll_benefits")) ? string.Empty : pHeader;

                        strBuilder.Append("<tr>");
                        strBuilder.Append("<th class='td_text'>");
                        strBuilder.Append(richTableHeading);
                        strBuilder.Append("</th>");
                        if (includeAnnually)
                        {
                            strBuilder.Append("<th class='alignright_CE'>");
                            strBuilder.Append("Monthly");
                            strBuilder.Append("</th>");

                            strBuilder.Append("<th class='alignright_CE'>");
                            strBuilder.Append("Annual");
                            strBuilder.Append("</th>");
                        }
                        else
                        {
                            strBuilder.Append("<th class='alignright_CE'>");
                            strBuilder.Append("");
                            strBuilder.Append("</th>");
                        }
                        strBuilder.Append("</tr>");
                    }
                    else
                    {
                        strBuilder.Append("<tr>");
                        // Any other header becomes a single title row spanning all columns: three
                        // when the annual column is shown, otherwise two.
                        if (includeAnnually) strBuilder.Append("<td colspan='3'>"); else strBuilder.Append("<td colspan='2'>");
                        strBuilder.Append(pHeader);
                        strBuilder.Append("</td>");
                        strBuilder.Append("</tr>");
                    }

                }
                /*END: Header building*/

                /*START: Body building*/
                foreach (var pair in pDispalyData)
                {
                    // An empty style falls back to invoice-items_CE. Once set on the first row,
                    // pTotalStyle keeps that value, so every row shares the same class.
                    pTotalStyle = String.IsNullOrEmpty(pTotalStyle) ? "invoice-items_CE" : pTotalStyle;
                    strBuilder.Append("<tr class='" + pTotalStyle + "' cellpadding='0' cellspacing='0'>");
                    strBuilder.Append("<td class='td_text'>" + pair.Key + "</td>");
                    // The annual cell is added only when the value has a non-digit, any character,
                    // then digits. So "1,200.00" gets it, while a bare "1200" does not and that
                    // row is one cell short. dicAnnual must hold the same key, or the lookup
                    // throws.
                    if (includeAnnually && Regex.Match(pair.Value, @"(\D).([\d]+)").Success)
                    {
                        strBuilder.Append("<td class='alignright_CE'>" + pair.Value + "</td>");
                        strBuilder.Append("<td class='alignright_CE'>" + dicAnnual[pair.Key] + "</td>");
                    }
                    else
                    {
                        strBuilder.Append("<td class='alignright_CE'>" + pair.Value + "</td>");
                    }
                    strBuilder.Append("</tr>");
                }
                /*END: Body building*/
                strBuilder.Append("</table>");
                return strBuilder.ToString();
            }
            catch (Exception)
            {
                // Any exception, including a missing annual key or a null dicAnnual, discards the
                // whole table and returns an empty string.
                return string.Empty;
            }
        }

        /// <summary>
        /// Expands every range of the form x&lt;from&gt;:x&lt;to&gt; into an explicit sum, so
        /// "a2:a4" becomes "a2+a3+a4". Text without ranges comes back unchanged. It returns an
        /// empty string when any range is invalid or unparsable, which IsValidFormula treats as
        /// rejection.
        /// </summary>
        private string FormulaSeparator(string formula)
        {
            string formule = formula;
            try
            {
                var lCounter = 0;
                int colNo = 0;
                string sub = "";
                string preType = "";
                string lastType = "";
                string remFormula = "";
                // The pattern matches single references and ranges alike; only matches containing
                // a colon are rewritten.
                string pattern = @"([a-zA-Z])*([0-9]{1,3})*[:]*([a-zA-Z])*([0-9]{1,3})";

                Regex regex1 = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
                MatchCollection matcherC = regex1.Matches(formule);
                for (int i = 0; i < matcherC.Count; i++)
                {
                    sub = matcherC[i].ToString();
                    // Allowance Formula Separator
                    if (sub.ToString().Contains(":"))
                    {
                        string[] sarr = matcherC[i].ToString().Split(':');
                        remFormula = "";
                        // Each end takes its type from the first character and its number from the
                        // rest, so only single-letter prefixes parse. For example, "ab1:ab3" fails
                        // Convert and lands in the catch.
                        colNo = Convert.ToInt32(sarr[0].Substring(1));
                        preType = sarr[0].ToArray()[0].ToString();
                        lastType = sarr[1].ToArray()[0].ToString();
                        lCounter = Convert.ToInt32(sarr[1].Substring(1));
                        // A range may end at column 60 at most, or at cTotRows when its end is a
                        // variable column.
                        int cTotRow = 60;
                        if (lastType.ToLower() == "v")
                        {
                            cTotRow = cTotRows;
                        }
                        // A range is accepted only when it starts above zero, does not run
                        // backwards, has the same type on both ends regardless of case, and stays
                        // within that bound. A single bad range such as a3:a1 or a1:d3 fails the
                        // whole formula.
                        if (colNo <= lCounter && preType.ToLower() == lastType.ToLower() && lCounter <= cTotRow && colNo > 0)
                        {
                            for (int j = colNo; j <= lCounter; j++)
                            {
                                // The first end's letter is reused as written, so "A1:a3" expands
                                // to "A1+A2+A3".
                                remFormula = remFormula + "+" + preType + j;
                            }
                            remFormula = remFormula.Substring(1);
                            // Replace rewrites every occurrence of this range text in the formula,
                            // not just the matched position.
                            formule = formule.Replace(sub, remFormula);
                        }
                        else
                        {
                            return "";
                        }
                    }
                }
                return formule;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Builds the column list for importing several salary structures. The employee code comes
        /// first, then the currency column only when currencies are required, then basic. After
        /// that come the allowance, variable, CTC component, deduction and reimbursement columns,
        /// each code once, in the order the manager returns them.
        /// </summary>
        public List<SalaryColumn> GetMultipleStructImportCol()
        {
            List<SalaryColumn> result = new List<SalaryColumn>();
            result.Add(new SalaryColumn() { col_code = "emp_t_code", col_name = "Code",PrintOrder=1 });


            if (SpinePayFilters.currencyRequired)
            {
                result.Add(new SalaryColumn() { col_code = "CurrencyId", col_name = "Currency Name" });
            }

            result.Add(new SalaryColumn() { col_code = "basic", col_name = "SYS_Basic" });
            SalaryColumnManager objMaster = new SalaryColumnManager(objSpineUserIdentity);
            var reqTypeList = new List<SalaryColumnType>() { SalaryColumnType.Allow, SalaryColumnType.Variable, SalaryColumnType.ctcComp, SalaryColumnType.deduct, SalaryColumnType.reimb }.Cast<object>().ToList();
            // Distinct removes exact duplicates only if ColCodeAndName compares by value. The Exists check
            // below also skips any code already in the list, such as basic.
            var tempColumn = objMaster.GetList<object>(0, reqTypeList)?.Select(a => new ColCodeAndName<string, string>(a.col_code, a.col_name)).Distinct().ToList();
            // A null list from GetList leaves only the fixed columns added above.
            if (tempColumn != null)
            {
                foreach (var column in tempColumn)
                {
                    if (!result.Exists(a => a.col_code == column.col_code))
                    {
                        result.Add(new SalaryColumn() { col_code = column.col_code, col_name = column.col_name });
                    }
                }
            }


            return result;
        }




    }

}
