/*
 * Builds the macro replacements for one employee's Form 12BB print: it matches the template's
 * macro names against the "Form12BB" macro catalogue, reads the employee fields those macros name,
 * and renders the employee's claimed expenses as one HTML table under @@Form12BBData.
 * GetForm12BBData does all of this in one pass. It first fixes the amount mode, then loads the
 * macro master, the expense rows and the tax investment entries. It then appends employee field
 * values, the date, place, financial-year and name macros, and finally the table markup to one
 * result list in that order. The mode string chosen at the start is compared again in every amount
 * cell, and the counter i is shared between the Section 80C item rows and the blank padding rows
 * after them. Any exception along the way is logged and the caller gets null instead of a partial
 * list.
 */
using System;
using SpinePayCommon.BO;
using SylaTec;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Linq;
using System.Web;
using DaldeNix.DAL;
using SpinePayCommon.DAL;
using DraroTro.DAL;
using DraroTro.BO;
using DraroTro.BO.Tax;
using DraroTro.BLL;


namespace DaldeNix.BLL.Tax
{

    public partial class ExpenseManager
    {

        public List<MacroTemplate> GetForm12BBData(int emp_code, DateTime FromDate, DateTime ToDate, string Place, string IntMadeOrDec, List<MacroTemplate> lstMacroTemp, int FromPeriod,int ToPeriod)
        {
            try
            {
                // The employee, macro-master and salary-slip data classes are all built with
                // mCompanyCode, the company held by this manager instance, so their lookups share
                // one company.
                var objEmpDB = new EmployeeDB(mCompanyCode);
                // The macro catalogue read through this object decides which template macros are
                // processed at all.
                MacroMasterDB objMacro = new MacroMasterDB(mCompanyCode);
                Employee objEmp = new Employee();
                // sbData collects the claims table markup. Its text is handed out as a macro
                // value, and it holds nothing until one of the two table branches appends to it.
                StringBuilder sbData = new StringBuilder();
                // obj stays null unless the employee query returns columns. It is used only to
                // call formatData inside that branch.
                SalarySlipDB obj = null;
                // Only "D" (after trimming) selects the declared amounts. Any other value,
                // including null, selects the actual amounts. The rewritten value is passed to the
                // expense fetch and is compared against "amt"/"decamt" in every amount cell below,
                // so both spellings must stay in step.
                if (!string.IsNullOrWhiteSpace(IntMadeOrDec) && IntMadeOrDec.Trim() == "D")
                {
                    // The two spellings are the names of the Expenses members that the grouped
                    // sums below expose as amt and decamt, so each amount cell picks the matching
                    // sum.
                    IntMadeOrDec = "decamt";
                }
                else { IntMadeOrDec = "amt"; }
                // Each template macro name must appear in this catalogue to get a value. A name
                // the catalogue lacks is dropped silently and stays unreplaced in the template.
                List<MacroMaster> lstPageMacro = objMacro.GetMacroMaster("Form12BB", false);
                // objExpensesDB is a member of this partial class. The rows it returns carry type
                // and type_of_payment codes plus both amt and decamt. Each table section below
                // selects its rows by one such code pair and sums them.
                List<Expenses> lstSalFixed = objExpensesDB.GetList(emp_code, FromDate, ToDate, IntMadeOrDec);
                // monthYear is derived from FromDate alone and selects which tax investment
                // entries load. Those entries later supply the purchase caption and the printed
                // section codes.
                int monthYear = SylaTec.CommonFunctions.MonthYear(FromDate);
                List<TaxInvestment> lstTaxInvestment = objExpensesDB.GetTaxInvestmentList(-1 , false, monthYear);
                // These three lists stay null unless lstMacroTemp is given. pagefixedMacros is
                // read again after the template block, so it has to be set by then for the method
                // to succeed.
                List<MacroMaster> pageMacroSelected = null;
                List<MacroMaster> pageMacros = null;
                List<MacroMaster> pagefixedMacros = null;
                // lstFinal keeps entries in insertion order and can hold several entries with the
                // same MacroName, such as the tagged and untagged emp_name pair added per row.
                List<MacroTemplate> lstFinal = new List<MacroTemplate>();
                // Each fixed-macro branch reuses macroName as scratch space for the spelling found
                // in the template configuration.
                string macroName = string.Empty;
                // ToPeriod needs at least four digits or Substring throws. For example, FromPeriod
                // 2024 and ToPeriod 2025 give "2024-25".
                var fincyearstart = Convert.ToString(ToPeriod).Substring(2, 2);
                // FromPeriod is printed in full and is not compared with ToPeriod. Only the third
                // and fourth digits of ToPeriod reach the label.
                var financialYrString = FromPeriod + "-" + fincyearstart;
                // desig is overwritten for each section row and holds the section code that row
                // prints.
                string desig = string.Empty;
                // i numbers the Section 80C sub-items and is later reset and reused to count the
                // padding rows.
                int i = 0;
               
               
                if (lstMacroTemp != null)
                {
                    // Template macros are matched to master macros ignoring case, and a null name
                    // counts as an empty string.
                    pageMacroSelected = lstPageMacro.FindAll(x => lstMacroTemp.Any(m => Convert.ToString(m.MacroName ?? "").ToLower() == Convert.ToString(x.MacroName ?? "").ToLower()));
                    // Macros bound to these tables are read from the employee query. Everything
                    // without a table or field becomes a fixed macro below.
                    pageMacros = pageMacroSelected.Where(x => x.TabName != null && (x.TabName == "empinfo" || x.TabName.ToLower() == "desigmaster" || x.TabName.ToLower() == "empuserlogin")).ToList();
                    // Employee code and the code field are always added so every row can be
                    // matched back to emp_code when the birth date is read for the senior-citizen
                    // check.
                    pageMacros.Add(new MacroMaster { MacroName = "@@EmpCode", TabName = "empinfo", FieldName = "emp_code"});
                    // Like @@EmpCode, this entry is added whether or not the template uses it, so
                    // each returned row also yields an @@EmpTCode value.
                    pageMacros.Add(new MacroMaster { MacroName = "@@EmpTCode", TabName = "empinfo", FieldName = "emp_t_code" });
                    // A macro lands here when it lacks a table or a field name. A macro that has
                    // both a table and a field, but names a table outside the three above, is in
                    // neither list and receives no value.
                    pagefixedMacros = pageMacroSelected.Where(x => x.TabName == null || x.FieldName == null).ToList();

                    // The filter carries both the row condition and the list of columns the
                    // employee query returns.
                    FilterAndFields objFilter = new FilterAndFields();
                    // emp_code is an int formatted straight into the condition text. The leading
                    // "and" implies the text is appended to a condition the query already has.
                    objFilter.ExtraFilterCondition.FilterCondition = string.Format("and empinfo.emp_code = {0}", emp_code);
                    // pageMacros comes from ToList and has two entries added to it, so it is never
                    // null here and the field list is always filled.
                    if (pageMacros != null)
                    {
                        foreach (var fields in pageMacros)
                        {
                            // This test matches the filter above, so the designation and login
                            // tables become query fields in any letter case.
                            if (fields.TabName != null && (fields.TabName == "empinfo" || fields.TabName.ToLower() == "desigmaster" || fields.TabName.ToLower() == "empuserlogin"))
                            {
                                // Only the table and field name go into the query. The macro's
                                // FieldTypeId is used later when each value is formatted.
                                objFilter.PageFieldList.Add(new PageField
                                {
                                    FieldName = fields.FieldName,
                                    TabName = fields.TabName
                                });
                            }
                        }
                        objFilter.PageFieldList.Add(new PageField
                        {
                            FieldName = "emp_code",
                            TabName = "empinfo"
                        });
                        objFilter.PageFieldList.Add(new PageField
                        {
                            FieldName = "emp_t_code",
                            TabName = "empinfo"
                        });
                        // Birth date is always queried because the deduction section list depends
                        // on the senior-citizen result.
                        objFilter.PageFieldList.Add(new PageField
                        {
                            FieldName = "do_birth",
                            TabName = "empinfo"
                        });
                    }
                    // Each macro later reads its value from a row by FieldName. DataRow's indexer
                    // throws for a column that is not in the table, which would end the call with
                    // a null result.
                    var dataTable = objEmpDB.GetList(objFilter, 0);
                    // The rows are read only when the query returned a table with at least one
                    // column.
                    if (dataTable != null && dataTable.Columns.Count > 0)
                    {
                        // One formatter instance is created per call and reused for every cell of
                        // every row.
                        obj = new SalarySlipDB(mCompanyCode);
                       
                        // Every returned row adds one entry per page macro, so the result carries
                        // one full set of field values per row.
                        foreach (System.Data.DataRow iRow in dataTable.Rows)
                        {
                            foreach (MacroMaster field in pageMacros)
                            {
                                // Each value is formatted through the salary-slip formatter and
                                // upper-cased, so names and text appear in capitals on the form.
                                var newVal = obj.formatData(iRow[field.FieldName], field.FieldTypeId, field.FieldName, true, 133).ToUpper();
                                // emp_name is added a second time, tagged with MacroField. That
                                // tagged copy is the only way @@Name and @@VerifnName find the
                                // name later.
                                if (field.FieldName.ToLower() == "emp_name")
                                {
                                    lstFinal.Add(new MacroTemplate
                                    {
                                        MacroName = field.MacroName,
                                        MacroValue = newVal,
                                        MacroField = "emp_name"
                                    });
                                }
                                // This untagged entry is the one that replaces the template's own
                                // macro name. The tagged copy above exists only for the name
                                // lookup.
                                lstFinal.Add(new MacroTemplate
                                {
                                    MacroName = field.MacroName,
                                    MacroValue = newVal
                                });
                            }
                        }
                    }
                    // Each fixed macro is emitted under its default name when the template lacks
                    // it. Otherwise it reuses the name as configured, so the replacement matches
                    // the template's own spelling.
                    if (!pagefixedMacros.Any(x => x.MacroName == "@@Date"))
                    {
                        lstFinal.Add(new MacroTemplate
                        {
                            MacroName = "@@Date",
                            MacroValue = sbData.ToString()
                        });
                    }
                    else
                    {
                        // The Any test above is case-sensitive while this lookup lowercases. The
                        // name found here is the one spelled exactly "@@Date", so FirstOrDefault
                        // is never null on this path.
                        macroName = pagefixedMacros.Where(x => x.MacroName.ToLower() == "@@date").Select(x => x.MacroName).FirstOrDefault().ToString();
                        // The date is the moment of generation from DateTime.Now, not a date from
                        // the period. It is formatted with the library's configured date format,
                        // and Convert.ToDateTime returns the same DateTime it is given.
                        lstFinal.Add(new MacroTemplate
                        {
                            MacroName = macroName,
                            MacroValue = SylaTec.CommonFunctions.FormatDate(Convert.ToDateTime(DateTime.Now), SylaTec.CommonFunctions.dateFormatNo)
                        });
                    }
                    // Place is copied as passed, with no trimming or HTML encoding. A null Place
                    // gives a null value.
                    if (!pagefixedMacros.Any(x => x.MacroName == "@@Place"))
                    {
                        lstFinal.Add(new MacroTemplate
                        {
                            MacroName = "@@Place",
                            MacroValue = Place
                        });
                    }
                    else
                    {
                        // This branch runs only when the exact spelling "@@Place" is present, so
                        // the lowercase lookup finds a name and the ToString call has a value to
                        // act on.
                        macroName = pagefixedMacros.Where(x => x.MacroName.ToLower() == "@@place").Select(x => x.MacroName).FirstOrDefault().ToString();
                        lstFinal.Add(new MacroTemplate
                        {
                            MacroName = macroName,
                            MacroValue = Place
                        });
                    }
                    // financialYrString was built before the template check, so a ToPeriod shorter
                    // than four digits throws before anything is added here.
                    if (!pagefixedMacros.Any(x => x.MacroName == "@@FinancialYear"))
                    {
                        lstFinal.Add(new MacroTemplate
                        {
                            MacroName = "@@FinancialYear",
                            MacroValue = financialYrString
                        });
                    }
                    else
                    {
                        // Both branches carry the same financial-year string. Only the macro name
                        // differs, default or configured.
                        macroName = pagefixedMacros.Where(x => x.MacroName.ToLower() == "@@financialyear").Select(x => x.MacroName).FirstOrDefault().ToString();
                        lstFinal.Add(new MacroTemplate
                        {
                            MacroName = macroName,
                            MacroValue = financialYrString
                        });
                    }
                    // An emp_name value must exist. If the template selected no emp_name macro,
                    // empname is null, the next reads throw, and the method returns null.
                    MacroTemplate empname = lstFinal.Where(x => x.MacroField == "emp_name").FirstOrDefault();
                    // @@Name takes the first tagged emp_name entry. If several employee rows were
                    // read, only the first row's name is used.
                    if (!pagefixedMacros.Any(x => x.MacroName == "@@Name"))
                    {
                        lstFinal.Add(new MacroTemplate
                        {
                            MacroName = "@@Name",
                            MacroValue = empname.MacroValue
                        });
                    }
                    else
                    {
                        // The configured spelling is found with the same lowercase match used for
                        // the other fixed macros.
                        macroName = pagefixedMacros.Where(x => x.MacroName.ToLower() == "@@name").Select(x => x.MacroName).FirstOrDefault().ToString();
                        lstFinal.Add(new MacroTemplate
                        {
                            MacroName = macroName,
                            MacroValue = empname.MacroValue
                        });
                    }
                    // @@VerifnName shows the same upper-cased name as @@Name.
                    if (!pagefixedMacros.Any(x => x.MacroName == "@@VerifnName"))
                    {
                        lstFinal.Add(new MacroTemplate
                        {
                            MacroName = "@@VerifnName",
                            MacroValue = empname.MacroValue
                        });
                    }
                    else
                    {
                        // Like the other fixed macros, this branch is reached only when the exact
                        // spelling is configured, so the lookup returns a name.
                        macroName = pagefixedMacros.Where(x => x.MacroName.ToLower() == "@@verifnname").Select(x => x.MacroName).FirstOrDefault().ToString();
                        lstFinal.Add(new MacroTemplate
                        {
                            MacroName = macroName,
                            MacroValue = empname.MacroValue
                        });
                    }
                    // With no expense rows at all, the else branch emits the same table layout
                    // with every amount and particular left blank.
                    if (lstSalFixed!=null && lstSalFixed.Count>0)
                    {
                        // Rent rows are limited to this employee and the date range, then grouped
                        // by landlord identity, so each landlord gets one block with summed
                        // amounts. For example, two payments of 6000.00 to the same landlord print
                        // as one 12000.00 row.
                        var lstHRA = lstSalFixed?.Where(a => a.type == "P" && a.type_of_payment == "R" && a.emp_code == emp_code && a.dt >= FromDate && a.dt <= ToDate)?.GroupBy(a => new { a.HOwnerName, a.HOwnerAdd1, a.HOwnerAdd2, a.HOwnerAdd3, a.HOwnerAdd4, a.HOwnerPan }).Select(b => new { Amt = b.Sum(a => a.amt), decamt = b.Sum(a => a.decamt), Narr = b.Key }).ToList();
                        // Lender type is part of the key, so the same lender recorded under two
                        // types prints as two blocks.
                        var lstDeducInt = lstSalFixed?.Where(a => a.type == "H" && a.type_of_payment == "L")?.GroupBy(a => new {a.HOwnerName,a.HOwnerAdd1,a.HOwnerAdd2,a.HOwnerAdd3,a.HOwnerAdd4,a.HOwnerPan,a.LenderType}).Select(b => new { Amt = b.Sum(a => a.amt), decamt = b.Sum(a => a.decamt), Narr = b.Key }).ToList();
                        // Grouped by narration, so each distinct narration is one numbered line
                        // under Section 80C.
                        var lstInstitutions = lstSalFixed?.Where(a => a.type == "M" && a.type_of_payment == "I")?.GroupBy(a => new { a.emp_code, a.nar }).Select(b => new { Amt = b.Sum(a => a.amt), decamt = b.Sum(a => a.decamt), Narr = b.Key }).ToList();
                        // Purchase rows are grouped per narration, but each printed row uses the
                        // caption from the tax investment list rather than the narration. Two
                        // narrations therefore give two rows with the same caption and separate
                        // sums.
                        var lstPurchase = lstSalFixed?.Where(a => a.type == "P" && a.type_of_payment == "H")?.GroupBy(a => new { a.emp_code, a.nar }).Select(b => new { Amt = b.Sum(a => a.amt), decamt = b.Sum(a => a.decamt), Narr = b.Key }).ToList();
                        // Grouped by employee only, so at most one group exists; only the first is
                        // printed.
                        var lstLIC = lstSalFixed?.Where(a => a.type == "C" && a.type_of_payment == "D")?.GroupBy(a => new { a.emp_code }).Select(b => new { Amt = b.Sum(a => a.amt), decamt = b.Sum(a => a.decamt), Narr = b.Key }).ToList();
                        // Type T with payment D feeds only the Section 80CCD row. Type C with
                        // payment D feeds only the Section 80CCC row.
                        var lstPF = lstSalFixed?.Where(a => a.type == "T" && a.type_of_payment == "D")?.GroupBy(a => new { a.emp_code }).Select(b => new { Amt = b.Sum(a => a.amt), decamt = b.Sum(a => a.decamt), Narr = b.Key }).ToList();
                        // One group per employee, so FirstOrDefault yields the whole total, or
                        // null when there are no such rows.
                        var lstTutionFees = lstSalFixed?.Where(a => a.type == "L" && a.type_of_payment == "T")?.GroupBy(a => new { a.emp_code }).Select(b => new { Amt = b.Sum(a => a.amt), decamt = b.Sum(a => a.decamt),Narr=b.Key })?.FirstOrDefault();
                        // Types starts empty and is always replaced by one of the two lists below
                        // before it is split.
                        var Types = "";
                        // objTaxProjectionManager is a class field, so each call replaces whatever
                        // instance it held before. The new one is built from objSpineUserIdentity,
                        // another member of this class.
                        objTaxProjectionManager = new TaxProjectionManager(objSpineUserIdentity);
                        // empDetails serves only as a holder that carries do_birth into the
                        // senior-citizen check.
                        var empDetails = new Employee();
                        // Builds a yyyyMM-style number from the start year. For example,
                        // FromPeriod 2024 gives 202404, which is passed to the senior-citizen
                        // check.
                        var dobenddate = Convert.ToInt32(string.Format("{0}04", FromPeriod));
                        
                        if (dataTable !=null && dataTable.Rows.Count > 0)
                        {
                            // If no row matches the employee, do_birth keeps its default value. A
                            // null do_birth cell makes Convert.ToDateTime return
                            // DateTime.MinValue.
                            empDetails.do_birth = dataTable.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == emp_code).Select(a => a["do_birth"] == DBNull.Value ? DateTime.MinValue : Convert.ToDateTime(a["do_birth"])).FirstOrDefault();
                        }
                        // IsSeniorCitizen receives the yyyyMM-style cut-off and the birth date.
                        // Its true result swaps one type code in the list below.
                        var objDetails = objTaxProjectionManager.IsSeniorCitizen(dobenddate, empDetails.do_birth);
                        if (objDetails == true)
                        {
                            // The two type lists differ only in W versus V; the choice depends on
                            // the senior-citizen result.
                            Types = "S,Q,D,H,M,E,G,R,L,U,W,P,A,B";
                        }
                        else
                        {
                            Types = "S,Q,D,H,M,E,G,R,L,U,V,P,A,B";
                        }
                        // The split codes are compared exactly, so they are case-sensitive. C and
                        // T are absent from both lists, and every named row above uses a payment
                        // code other than D. As a result no expense row is counted both in a named
                        // row and in a section row.
                        string[] _lstTypes = Types.Split(',');
                        // One row per section: amounts are summed per type, payment kind and
                        // SectionId for the chosen types.
                        var lstSectionOther = lstSalFixed?.Where(a => _lstTypes.Any(m=>m == a.type) && a.type_of_payment=="D" ).GroupBy(a => new { a.emp_code,a.type,a.type_of_payment,a.SectionId }).Select(b => new { Amt = b.Sum(a => a.amt), decamt = b.Sum(a => a.decamt), Narr = b.Key }).ToList();
                        // From here the table is written top to bottom in print order: title,
                        // header, items 1 to 3, then item 4 with parts (A) and (B). Every row has
                        // four cells in the header's column order.
                        sbData.Append("<table class='table m-t-50' style='border: 0px;'>");
                        sbData.Append("<thead>");
                        sbData.Append("</thead>");
                        sbData.Append("<tbody>");
                        sbData.Append("<tr>");
                        // The title cell spans all four columns, so it sits above the whole
                        // header.
                        sbData.Append("<td class='col-lg-12' colspan='4'><p class='text-black text-center'>Details of claims and evidence thereof  </p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        // The header widths col-lg-1, 6, 2 and 3 add up to twelve grid units.
                        sbData.Append("<td class='col-lg-1'> <p class='text-black text-center'>Sl.No.</p></td>");
                        sbData.Append("<td class='col-lg-6'><p class='text-black text-left'>Nature of claim</p></td>");
                        sbData.Append("<td class='col-lg-2'> <p class='text-black text-left'>Amount</p> </td>");
                        sbData.Append("<td class='col-lg-3'> <p class='text-black text-left'>Evidence / particulars</p> </td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        // This row labels the four columns (1) to (4) beneath their captions.
                        sbData.Append("<td class='col-lg-1'><p class='text-black text-center'>(1)</p></td>");
                        sbData.Append("<td class='col-lg-6'><p class='text-black text-center'>(2)</p></td>");
                        sbData.Append("<td class='col-lg-2'><p class='text-black text-center'>(3)</p></td>");
                        sbData.Append("<td class='col-lg-2'><p class='text-black text-center'>(4)</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        // Item 1 is only a heading row. Rent amounts print in the per-landlord
                        // rows that follow it.
                        sbData.Append("<td class='col-lg-1 tdbb0'><p class='text-black text-right'>1.</p></td>");
                        sbData.Append("<td class='col-lg-6 tdbb0'><p class='text-black text-left'>House Rent Allowance:</p></td>");
                        sbData.Append("<td class='col-lg-2 tdbb0'><p></p></td>");
                        sbData.Append("<td class='col-lg-3 tdbb0'><p class='text-black text-center'></p></td>");
                        sbData.Append("</tr>");
                        // With no rent rows, the four captions still print empty so the form keeps
                        // its fixed layout.
                        if (lstHRA != null && lstHRA.Count > 0)
                        {
                            // Each landlord group prints four rows: rent amount, name, address and
                            // PAN. Two landlords therefore give eight rows before the PAN note.
                            foreach (var _lstHRA in lstHRA)
                            {
                                sbData.Append("<tr>");
                                sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                                sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(i) Rent Paid to the landlord</p></td>");
                                sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'>");
                                // IntMadeOrDec holds only "amt" or "decamt" here, so the else
                                // branch prints declared amounts.
                                if (IntMadeOrDec == "amt")
                                {
                                    // The format "{0:0.00}" always shows two decimals and no
                                    // thousands separator, using the current culture's decimal
                                    // mark. For example, 12000 prints as 12000.00.
                                    sbData.Append(string.Format("{0:0.00}", _lstHRA.Amt));
                                }
                                else
                                {
                                    // The declared sum is printed whenever the mode is "decamt",
                                    // which is the only other value the mode can hold here.
                                    sbData.Append(string.Format("{0:0.00}", _lstHRA.decamt));
                                }
                                    sbData.Append("</p></td>");
                                sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                                sbData.Append("</tr>");
                                sbData.Append("<tr>");
                                sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                                // The caption and the encoded name share one paragraph, so the
                                // name follows the colon on the same line.
                                sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(ii) Name of the landlord :");
                                // Landlord details are entered data and are HTML-encoded because
                                // they are written straight into markup.
                                sbData.Append(HttpUtility.HtmlEncode(_lstHRA.Narr.HOwnerName));
                                sbData.Append("</p></td>");
                                sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                                sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                                sbData.Append("</tr>");
                                sbData.Append("<tr>");
                                sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                                // Each non-blank address line starts on its own line and is
                                // wrapped in a span with the mgrLeft class.
                                sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(iii) Address of the landlord :");
                                // Blank or whitespace-only address lines are skipped, so no empty
                                // line breaks appear.
                                if (Convert.ToString(_lstHRA.Narr.HOwnerAdd1 ?? "").Trim() != string.Empty)
                                {
                                    sbData.Append("<br/><span class='mgrLeft'>");
                                    sbData.Append(HttpUtility.HtmlEncode(_lstHRA.Narr.HOwnerAdd1));
                                    sbData.Append("</span>");
                                }
                                if (Convert.ToString(_lstHRA.Narr.HOwnerAdd2 ?? "").Trim() != string.Empty)
                                {
                                    sbData.Append("<br/><span class='mgrLeft'>");
                                    sbData.Append(HttpUtility.HtmlEncode(_lstHRA.Narr.HOwnerAdd2));
                                    sbData.Append("</span>");
                                }
                                if (Convert.ToString(_lstHRA.Narr.HOwnerAdd3 ?? "").Trim() != string.Empty)
                                {
                                    sbData.Append("<br/><span class='mgrLeft'>");
                                    sbData.Append(HttpUtility.HtmlEncode(_lstHRA.Narr.HOwnerAdd3));
                                    sbData.Append("</span>");
                                }
                                if (Convert.ToString(_lstHRA.Narr.HOwnerAdd4 ?? "").Trim() != string.Empty)
                                {
                                    sbData.Append("<br/><span class='mgrLeft'>");
                                    sbData.Append(HttpUtility.HtmlEncode(_lstHRA.Narr.HOwnerAdd4));
                                    sbData.Append("</span>");
                                }
                                sbData.Append("</p></td>");
                                sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                                sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                                sbData.Append("</tr>");
                                sbData.Append("<tr>");
                                sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                                sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(iv) Permanent Account Number of the landlord :");
                                // HtmlEncode returns null for a null string, and appending null
                                // adds nothing, so a missing PAN leaves only the caption.
                                sbData.Append(HttpUtility.HtmlEncode(_lstHRA.Narr.HOwnerPan));
                                sbData.Append("</p></td>");
                                sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                                sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                                sbData.Append("</tr>");
                            }
                        }
                        else
                        {
                            // The empty layout mirrors one landlord block: the same four captions
                            // with no values.
                            sbData.Append("<tr>");
                            sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                            sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(i) Rent Paid to the landlord</p></td>");
                            sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                            sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                            sbData.Append("</tr>");
                            sbData.Append("<tr>");
                            sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                            sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(ii) Name of the landlord :</p></td>");
                            sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                            sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                            sbData.Append("</tr>");
                            sbData.Append("<tr>");
                            sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                            sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(iii) Address of the landlord :</p></td>");
                            sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                            sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                            sbData.Append("</tr>");
                            sbData.Append("<tr>");
                            sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                            sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(iv) Permanent Account Number of the landlord :</p></td>");
                            sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                            sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                            sbData.Append("</tr>");
                        }
                        // The PAN note row follows the rent block in both branches, so it always
                        // prints once.
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'>");
                        sbData.Append("<p class='text-black text-left'> Note:- Permanent Account Number Shall be furnished if the aggregate rent paid during the previous year exceeds one Lakh Rupees</p>");
                        sbData.Append("</td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                        sbData.Append("</tr>");
                        //Leave travel concessions or assistance
                        sbData.Append("<tr>");
                        // Item 2 prints the total of the type L, payment T rows gathered in
                        // lstTutionFees. When there are none, the amount cell stays empty.
                        sbData.Append("<td class='col-lg-1'><p class='text-black text-center'>2.</p></td>");
                        sbData.Append("<td class='col-lg-6'><p class='text-black'>Leave travel concessions or assistance</p></td>");
                        sbData.Append("<td class='col-lg-2'><p class='text-black text-center'>");
                        // No matching rows leaves the amount cell empty.
                        if (lstTutionFees != null)
                        {
                            // The mode is always one of the two values tested here, so one of
                            // these branches prints whenever lstTutionFees is not null.
                            if (IntMadeOrDec == "amt")
                            {
                                sbData.Append(string.Format("{0:0.00}", lstTutionFees?.Amt));
                            }
                            else if (IntMadeOrDec == "decamt")
                            {
                                sbData.Append(string.Format("{0:0.00}", lstTutionFees?.decamt));
                            }
                        }
                        sbData.Append("</p></td>");
                        sbData.Append("<td class='col-lg-3'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");

                        //Deduction of Interest borrowing
                        sbData.Append("<tr>");
                        // Item 3 is a heading row. One block per lender group follows it.
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'>3.</p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>Deduction of Interest on borrowing:</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p></p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                        sbData.Append("</tr>");
                        // With no interest rows, the empty captions and the lender-type list still
                        // print.
                        if (lstDeducInt != null && lstDeducInt.Count > 0)
                        {
                            // Each lender group prints five rows: interest amount, name, address,
                            // PAN and the lender-type options. Three groups therefore give fifteen
                            // rows.
                            foreach (var _lstDeducInt in lstDeducInt)
                            {
                                {
                                    // The extra braces only open a nested scope and do not change
                                    // the flow.
                                    sbData.Append("<tr>");
                                    sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                                    sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(i) Interest Payable/paid to the lender</p></td>");
                                    sbData.Append("<td class='col-lg-2 bb0td'> <p class='text-black text-right'>");
                                    if (IntMadeOrDec == "amt")
                                    {
                                        // Actual or declared sums are chosen by the same mode test
                                        // used in every other amount cell.
                                        sbData.Append(string.Format("{0:0.00}", _lstDeducInt.Amt));
                                    }
                                    else
                                    {
                                        sbData.Append(string.Format("{0:0.00}", _lstDeducInt.decamt));
                                    }
                                    sbData.Append("</p></td>");
                                    sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                                    sbData.Append("</tr>");
                                    sbData.Append("<tr>");
                                    sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                                    sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(ii) Name of the lender :");
                                    // The lender's details come from the same HOwner fields the
                                    // rent rows use, and they are HTML-encoded the same way.
                                    sbData.Append(HttpUtility.HtmlEncode(_lstDeducInt.Narr.HOwnerName));
                                    sbData.Append("</p></td>");
                                    sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                                    sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                                    sbData.Append("</tr>");
                                    sbData.Append("<tr>");
                                    sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                                    sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(iii)Address of the lender :");
                                    // Address lines follow the same skip-blank rule as the
                                    // landlord address, so no empty breaks appear.
                                    if (Convert.ToString(_lstDeducInt.Narr.HOwnerAdd1 ?? "").Trim() != string.Empty)
                                    {
                                        sbData.Append("<br/><span class='mgrLeft'>");
                                        sbData.Append(HttpUtility.HtmlEncode(_lstDeducInt.Narr.HOwnerAdd1));
                                        sbData.Append("</span>");
                                    }
                                    if (Convert.ToString(_lstDeducInt.Narr.HOwnerAdd2 ?? "").Trim() != string.Empty)
                                    {
                                        sbData.Append("<br/><span class='mgrLeft'>");
                                        sbData.Append(HttpUtility.HtmlEncode(_lstDeducInt.Narr.HOwnerAdd2));
                                        sbData.Append("</span>");
                                    }
                                    if (Convert.ToString(_lstDeducInt.Narr.HOwnerAdd3 ?? "").Trim() != string.Empty)
                                    {
                                        sbData.Append("<br/><span class='mgrLeft'>");
                                        sbData.Append(HttpUtility.HtmlEncode(_lstDeducInt.Narr.HOwnerAdd3));
                                        sbData.Append("</span>");
                                    }
                                    if (Convert.ToString(_lstDeducInt.Narr.HOwnerAdd4 ?? "").Trim() != string.Empty)
                                    {
                                        sbData.Append("<br/><span class='mgrLeft'>");
                                        sbData.Append(HttpUtility.HtmlEncode(_lstDeducInt.Narr.HOwnerAdd4));
                                        sbData.Append("</span>");
                                    }
                                    sbData.Append("</p></td>");
                                    sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                                    sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                                    sbData.Append("</tr>");
                                    sbData.Append("<tr>");
                                    sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                                    sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(iv) Permanent Account Number of the lender : ");
                                    sbData.Append(HttpUtility.HtmlEncode(_lstDeducInt.Narr.HOwnerPan));
                                    sbData.Append("</p></td>");
                                    sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                                    sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                                    sbData.Append("</tr>");
                                    sbData.Append("<tr>");
                                    sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                                    sbData.Append("<td class='col-lg-6 bb0td'>");
                                    sbData.Append("<p class='text-black text-left'>");
                                    // Only the option matching the recorded lender type is bolded.
                                    // A type other than F, E or O leaves all three plain.
                                    sbData.Append((_lstDeducInt.Narr.LenderType == "F") ? "<b>(a) Financial Institutions(if available)</b></br>" : "(a)Financial Institutions(if available)</br>");
                                    // Each of the three options is tested on its own, but one
                                    // group has only one LenderType value, so at most one option
                                    // is bold.
                                    sbData.Append((_lstDeducInt.Narr.LenderType == "E") ? "<b>(b) Employer(if available)</b></br>" : "(b) Employer(if available)</br>");
                                    sbData.Append((_lstDeducInt.Narr.LenderType == "O") ? "<b>(c) Others</b>" : "(c) Others");
                                    sbData.Append("</p></td>");
                                    sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                                    sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                                    sbData.Append("</tr>");
                                }
                            }
                        }
                        else
                        {
                            // With no interest rows, the four captions and the plain option list
                            // still print. This matches the blank table further down.
                            sbData.Append("<tr>");
                            sbData.Append("<td class='col-lg-1'><p class='text-black text-right bb0td'></p></td>");
                            sbData.Append("<td class='col-lg-6'><p class='text-black text-left bb0td'>(i) Interest Payable/paid to the lender</p></td>");
                            sbData.Append("<td class='col-lg-2'> <p class='text-black text-right bb0td'></p></td>");
                            sbData.Append("<td class='col-lg-3'><p class='text-black text-center bb0td'></p></td>");
                            sbData.Append("</tr>");
                            sbData.Append("<tr>");
                            sbData.Append("<td class='col-lg-1'><p class='text-black text-right  bb0td'></p></td>");
                            sbData.Append("<td class='col-lg-6'><p class='text-black text-left bb0td'>(ii) Name of the lender :</p></td>");
                            sbData.Append("<td class='col-lg-2'><p class='text-black text-right bb0td'></p></td>");
                            sbData.Append("<td class='col-lg-3'><p class='text-black text-center bb0td'></p></td>");
                            sbData.Append("</tr>");
                            sbData.Append("<tr>");
                            sbData.Append("<td class='col-lg-1'><p class='text-black text-right bb0td'></p></td>");
                            sbData.Append("<td class='col-lg-6'><p class='text-black text-left bb0td'>(iii)Address of the lender :</p></td>");
                            sbData.Append("<td class='col-lg-2'><p class='text-black text-right bb0td'></p></td>");
                            sbData.Append("<td class='col-lg-3'><p class='text-black text-center bb0td'></p></td>");
                            sbData.Append("</tr>");
                            sbData.Append("<tr>");
                            sbData.Append("<td class='col-lg-1'><p class='text-black text-right bb0td'></p></td>");
                            sbData.Append("<td class='col-lg-6'><p class='text-black text-left bb0td'>(iv) Permanent Account Number of the lender :</p></td>");
                            sbData.Append("<td class='col-lg-2'><p class='text-black text-right bb0td'></p></td>");
                            sbData.Append("<td class='col-lg-3'><p class='text-black text-center bb0td'></p></td>");
                            sbData.Append("</tr>");
                            sbData.Append("<tr>");
                            sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                            sbData.Append("<td class='col-lg-6 bb0td'>");
                            // None of the options is bolded here, because there is no lender type
                            // to match.
                            sbData.Append("<p class='text-black text-left'>(a) Financial Institutions(if available)<br>");
                            sbData.Append("(b) Employer(if available)<br>(c) Others</p>");
                            sbData.Append("</td>");
                            sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                            sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                            sbData.Append("</tr>");
                        }

                        // Item 4 is a heading row. Part (A) with its three subsections and part
                        // (B) follow it.
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 tdbb0'><p class='text-black text-center'>4.</p></td>");
                        sbData.Append("<td class='col-lg-6 tdbb0'><p class='text-black text-left'>Deduction under Chapter VI-A</p></td>");
                        sbData.Append("<td class='col-lg-2 tdbb0'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 tdbb0'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");

                        //A Section 80C
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        // Part (A) groups 80C, 80CCC and 80CCD. Part (A) has no amount of its own;
                        // its subsections print the amounts.
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(A) Section 80C,80CCC and 80CCD</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        // Sub-part (i) is a caption row, and the numbered 80C items print beneath
                        // it.
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(i) Section 80C</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        // The Section 80C sub-items are numbered from 1, and the counter i carries
                        // on into the purchase rows. For example, 2 narrations give (1) and (2),
                        // and the purchase rows then start at (3).
                        if (lstInstitutions != null && lstInstitutions.Count > 0)
                        {
                            // Each narration group becomes one numbered row that shows the group's
                            // summed amount.
                            for (int a = 0; a < lstInstitutions.Count; a++)
                            {
                                i = a + 1;
                                sbData.Append("<tr>");
                                sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                                sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(");
                                sbData.Append(i);
                                sbData.Append(")");
                                // Interpolation turns a null narration into an empty string before
                                // encoding, so such a row shows only its number.
                                sbData.Append(HttpUtility.HtmlEncode($"{lstInstitutions[a].Narr.nar}"));
                                sbData.Append("</p></td>");
                                sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'>");
                                if (IntMadeOrDec == "amt")
                                {
                                    // Each row prints its own group sum. For example, 5000.00 and
                                    // 2500.00 under one narration show as a single 7500.00.
                                    sbData.Append(string.Format("{0:0.00}", lstInstitutions[a].Amt));
                                }
                                else
                                {
                                    sbData.Append(string.Format("{0:0.00}", lstInstitutions[a].decamt));
                                }
                                    sbData.Append("</p></td>");
                                sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                                sbData.Append("</tr>");
                            }
                        }
                        if (lstPurchase != null && lstPurchase.Count > 0)
                        {
                            // A tax investment entry of type P / H must exist. Otherwise
                            // FirstOrDefault returns null, ToString throws, and the method returns
                            // null. The text is written unencoded.
                            var invDetails = lstTaxInvestment.Where(x => x.Type == "P" && x.Type_Of_Payment == "H").Select(x => x.InvDetails).FirstOrDefault().ToString();
                            for (int j = 0; j < lstPurchase.Count; j++)
                            {
                                // i carries on from the last institution number. With no
                                // institution rows it is still 0, so the purchase rows start at
                                // (1).
                                i = i + 1;
                                sbData.Append("<tr>");
                                sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                                sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black  text-left'>(");
                                sbData.Append(i);
                                sbData.Append(")");
                                // invDetails is looked up once before the loop, so the same
                                // caption appears on every purchase row.
                                sbData.Append($"{invDetails}");
                                sbData.Append("</p></td>");
                                sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'>");
                                if (IntMadeOrDec == "amt")
                                {
                                    sbData.Append(string.Format("{0:0.00}", lstPurchase[j].Amt));
                                }
                                else
                                {
                                    sbData.Append(string.Format("{0:0.00}", lstPurchase[j].decamt));
                                }
                                    sbData.Append("</p></td>");
                                sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                                sbData.Append("</tr>");
                            }
                        }
                        if (!(lstPurchase != null && lstInstitutions != null && lstPurchase.Count < 0 && lstInstitutions.Count < 0))
                        {
                            // The counter is recomputed from the two list sizes and blank numbered
                            // rows are added up to (7), keeping at least seven Section 80C lines.
                            // For example, 2 narrations and 1 purchase give i = 3 and blank rows
                            // (4) to (7). Eight or more entries add no blank rows.
                            i = 0;
                            // The padding count is taken from the two list sizes alone, so each
                            // printed 80C item row counts as one.
                            if (lstPurchase != null && lstPurchase.Count > 0)
                            {
                                i = lstPurchase.Count;
                            }
                            if (lstInstitutions != null && lstInstitutions.Count > 0)
                            {
                                i = i + lstInstitutions.Count;
                            }
                            if (i < 7)
                            {
                                // do/while runs at least once, which is safe only because i < 7 is
                                // checked first.
                                do
                                {
                                    // i is raised before it is printed. With no entries at all,
                                    // the padding prints rows (1) through (7).
                                    i++;
                                    sbData.Append("<tr>");
                                    sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                                    sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(");
                                    sbData.Append(i);
                                    sbData.Append(")</p></td>");
                                    sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                                    sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                                    sbData.Append("</tr>");
                                }
                                while (i < 7);
                            }

                        }
                        // Only the first group is read; the grouping key guarantees at most one.
                        if (lstLIC != null && lstLIC.Count > 0)
                        {
                            // Section 80CCC prints the total of type C, payment D rows. With none,
                            // the else branch prints the caption with an empty amount.
                            sbData.Append("<tr>");
                            sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                            sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(ii) Section 80CCC</p></td>");
                            sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'>");
                            if (IntMadeOrDec == "amt")
                            {
                                // Only the first group is read. Grouping by emp_code alone means
                                // the rows already fetched for emp_code form at most one group.
                                sbData.Append(string.Format("{0:0.00}", lstLIC[0].Amt));
                            }
                            else
                            {
                                sbData.Append(string.Format("{0:0.00}", lstLIC[0].decamt));
                            }
                            sbData.Append("</p></td>");
                            sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                            sbData.Append("</tr>");
                        }
                        else
                        {
                            sbData.Append("<tr>");
                            sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                            sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(ii) Section 80CCC</p></td>");
                            sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                            sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                            sbData.Append("</tr>");
                        }
                        // Section 80CCD follows the same pattern, using the type T, payment D
                        // total.
                        if (lstPF != null && lstPF.Count > 0)
                        {
                            sbData.Append("<tr>");
                            sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                            sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(iii) Section 80CCD</p></td>");
                            sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'>");
                            if (IntMadeOrDec == "amt")
                            {
                                sbData.Append(string.Format("{0:0.00}", lstPF[0].Amt));
                            }
                            else
                            {
                                sbData.Append(string.Format("{0:0.00}", lstPF[0].decamt));
                            }
                            sbData.Append("</p></td>");
                            sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                            sbData.Append("</tr>");
                        }
                        else
                        {
                            sbData.Append("<tr>");
                            sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                            sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(iii) Section 80CCD</p></td>");
                            sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                            sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                            sbData.Append("</tr>");
                        }
                       //section 80E,80G,80TTA,80TTB etc.
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        // Part (B) is a caption row for the remaining sections. Its rows are
                        // numbered separately from part (A).
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(B) Other Section (e.g. 80E, 80G, 80TTA, 80TTB etc.</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        // This caption row carries no amount; one row per section group follows
                        // it.
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>Deduction  under section Chapter VI-A</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        // Section rows are numbered from 1, independent of the Section 80C
                        // counter.
                        if (lstSectionOther != null && lstSectionOther.Count > 0)
                        {
                            // b is also read inside the lookup lambda below. FirstOrDefault runs
                            // that lambda within the same iteration, so it sees the current b.
                            int b = 0;
                            for(b=0;b<lstSectionOther.Count ; b++)
                            {
                                sbData.Append("<tr>");
                                sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                                sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(");
                                sbData.Append(b + 1);
                                sbData.Append(")Section ");
                                // Each grouped row must have a matching tax investment entry. A
                                // missing entry makes FirstOrDefault null, ToString throws, and
                                // the method returns null.
                                desig = lstTaxInvestment != null ? lstTaxInvestment.Where(x => x.Type_Of_Payment == lstSectionOther[b].Narr.type_of_payment && x.Type == lstSectionOther[b].Narr.type).Select(y => y.TaxCode).FirstOrDefault().ToString() : null;
                                // Strips the "SEC" marker from the tax code, so "SEC80D" prints as
                                // "80D". A blank code is printed unchanged.
                                desig = Convert.ToString(desig ?? "").Trim() != string.Empty ? desig.Replace("SEC", "") : desig;
                                // The section code is appended without HTML encoding, unlike the
                                // narration and landlord text.
                                sbData.Append(desig);
                                sbData.Append(" </p></td>");
                                sbData.Append("<td class='col-lg-2  bb0td'><p class='text-black text-right'>");
                                if (IntMadeOrDec == "amt")
                                {
                                    // Each section row prints its group's sum. For example, two
                                    // type M, payment D rows of 10000.00 and 15000.00 under one
                                    // SectionId print as a single 25000.00 row, numbered from (1).
                                    sbData.Append(string.Format("{0:0.00}", lstSectionOther[b].Amt));
                                }
                                else
                                {
                                    sbData.Append(string.Format("{0:0.00}", lstSectionOther[b].decamt));
                                }

                                sbData.Append("</p></td>");
                                sbData.Append("<td class='col-lg-3  bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                                sbData.Append("</tr>");
                            }
                        }
                        else
                        {
                            // With no section rows, placeholder lines for 80D, 80G and one unnamed
                            // section print instead.
                            sbData.Append("<tr>");
                            sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                            sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(1)Section 80D</p></td>");
                            sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'></p></td>");
                            sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                            sbData.Append("</tr>");
                            sbData.Append("<tr>");
                            sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                            sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(2)Section 80G</p></td>");
                            sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'></p></td>");
                            sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                            sbData.Append("</tr>");
                            sbData.Append("<tr>");
                            sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                            sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(3)Section</p></td>");
                            sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</</p></td>");
                            sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                            sbData.Append("</tr>");
                        }
                    }
                    else
                    {
                        // The blank table repeats every caption of the filled layout with empty
                        // amounts. It prints seven numbered 80C rows and the three placeholder
                        // section lines, and closes tbody and table at its end.
                        sbData.Append("<table class='table m-t-50' style='border: 0px;'>");
                        sbData.Append("<thead>");
                        sbData.Append("</thead>");
                        sbData.Append("<tbody>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-12' colspan='4'><p class='text-black text-center'>Details of claims and evidence thereof  </p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1'> <p class='text-black text-center'>Sl.No.</p></td>");
                        sbData.Append("<td class='col-lg-6'><p class='text-black text-left'>Nature of claim</p></td>");
                        sbData.Append("<td class='col-lg-2'><p class='text-black text-left'>Amount</p> </td>");
                        sbData.Append("<td class='col-lg-3'><p class='text-black text-left'>Evidence / particulars</p> </td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1'><p class='text-black text-center'>(1)</p></td>");
                        sbData.Append("<td class='col-lg-6'><p class='text-black text-center'>(2)</p></td>");
                        sbData.Append("<td class='col-lg-2'><p class='text-black text-center'>(3)</p></td>");
                        sbData.Append("<td class='col-lg-2'><p class='text-black text-center'>(4)</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 tdbb0'><p class='text-black text-right'>1.</p></td>");
                        sbData.Append("<td class='col-lg-6 tdbb0'><p class='text-black text-left'>House Rent Allowance:</p></td>");
                        sbData.Append("<td class='col-lg-2 tdbb0'><p></p></td>");
                        sbData.Append("<td class='col-lg-3 tdbb0'><p class='text-black text-center'></p></td>");
                        sbData.Append("</tr>");
                        //(i) Rent Paid to the landlord
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(i) Rent Paid to the landlord</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(ii) Name of the landlord :</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(iii) Address of the landlord :</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(iv) Permanent Account Number of the landlord :</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'>");
                        sbData.Append("<p class='text-black text-left'> Note:- Permanent Account Number Shall be furnished if the aggregate rent paid during the previous year exceeds one Lakh Rupees</p>");
                        sbData.Append("</td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                        sbData.Append("</tr>");
                        // With no expense rows, item 2 prints with an empty amount cell.
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1'><p class='text-black text-center'>2.</p></td>");
                        sbData.Append("<td class='col-lg-6'><p class='text-black'>Leave travel concessions or assistance</p></td>");
                        sbData.Append("<td class='col-lg-2'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        // The interest captions and the plain lender options below match the
                        // filled table's empty interest layout.
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'>3.</p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>Deduction of Interest on borrowing:</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p></p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1'><p class='text-black text-right bb0td'></p></td>");
                        sbData.Append("<td class='col-lg-6'><p class='text-black text-left bb0td'>(i) Interest Payable/paid to the lender</p></td>");
                        sbData.Append("<td class='col-lg-2'> <p class='text-black text-right bb0td'></p></td>");
                        sbData.Append("<td class='col-lg-3'><p class='text-black text-center bb0td'></p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1'><p class='text-black text-right  bb0td'></p></td>");
                        sbData.Append("<td class='col-lg-6'><p class='text-black text-left bb0td'>(ii) Name of the lender :</p></td>");
                        sbData.Append("<td class='col-lg-2'><p class='text-black text-right bb0td'></p></td>");
                        sbData.Append("<td class='col-lg-3'><p class='text-black text-center bb0td'></p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1'><p class='text-black text-right bb0td'></p></td>");
                        sbData.Append("<td class='col-lg-6'><p class='text-black text-left bb0td'>(iii)Address of the lender :</p></td>");
                        sbData.Append("<td class='col-lg-2'><p class='text-black text-right bb0td'></p></td>");
                        sbData.Append("<td class='col-lg-3'><p class='text-black text-center bb0td'></p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1'><p class='text-black text-right bb0td'></p></td>");
                        sbData.Append("<td class='col-lg-6'><p class='text-black text-left bb0td'>(iv) Permanent Account Number of the lender :</p></td>");
                        sbData.Append("<td class='col-lg-2'><p class='text-black text-right bb0td'></p></td>");
                        sbData.Append("<td class='col-lg-3'><p class='text-black text-center bb0td'></p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-right'></p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'>");
                        sbData.Append("<p class='text-black text-left'>(a) Financial Institutions(if available)<br>");
                        sbData.Append("(b) Employer(if available)<br>(c) Others</p>");
                        sbData.Append("</td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-right'></p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'></p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 tdbb0'><p class='text-black text-center'>4.</p></td>");
                        sbData.Append("<td class='col-lg-6 tdbb0'><p class='text-black text-left'>Deduction under Chapter VI-A</p></td>");
                        sbData.Append("<td class='col-lg-2 tdbb0'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 tdbb0'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        //A Section 80C
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(A) Section 80C,80CCC and 80CCD</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(i) Section 80C</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        // These seven numbered rows match the minimum that padding gives the
                        // filled table when it has no 80C entries.
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(1)</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(2)</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(3)</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(4)</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(5)</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(6)</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(7)</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(ii) Section 80CCC</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(iii) Section 80CCD</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");

                        //section 80E,80G,80TTA,80TTB etc.
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(B) Other Section (e.g. 80E, 80G, 80TTA, 80TTB etc.</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>under section Chapter VI-A</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        // The placeholder section lines match those the filled table prints when
                        // no section rows exist.
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(1)Section 80D</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'></p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(2)Section 80G</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'></p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        sbData.Append("<tr>");
                        sbData.Append("<td class='col-lg-1 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("<td class='col-lg-6 bb0td'><p class='text-black text-left'>(3)Section</p></td>");
                        sbData.Append("<td class='col-lg-2 bb0td'><p class='text-black text-center'>&nbsp;</</p></td>");
                        sbData.Append("<td class='col-lg-3 bb0td'><p class='text-black text-center'>&nbsp;</p></td>");
                        sbData.Append("</tr>");
                        // In this branch the table and its body are closed before the markup is
                        // handed out.
                        sbData.Append("</tbody>");
                        sbData.Append("</table>");
                    }
                }
                // This step runs for both the filled and the blank table. sbData is empty when the
                // employee query returned no columns.
                if (!pagefixedMacros.Any(x => x.MacroName == "@@Form12BBData"))
                {
                    // The whole table is handed out as one string of raw HTML. This default name
                    // is used when the template does not configure the exact spelling.
                    lstFinal.Add(new MacroTemplate
                    {
                        MacroName = "@@Form12BBData",
                        MacroValue = sbData.ToString()
                    });
                }
                else
                {
                    // The configured spelling is reused so that the replacement matches the
                    // template text exactly.
                    macroName = pagefixedMacros.Where(x => x.MacroName.ToLower() == "@@form12bbdata").Select(x => x.MacroName).FirstOrDefault().ToString();
                    lstFinal.Add(new MacroTemplate
                    {
                        MacroName = macroName,
                        MacroValue = sbData.ToString()
                    });
                }
                // On success the list holds one set of employee field entries per returned row,
                // including @@EmpCode and @@EmpTCode. These are followed by the date, place,
                // financial-year, name and verification-name entries, and lastly the table entry.
                return lstFinal;
            }
            catch (Exception ex)
            {
                // The failure is logged as a data error and null is returned instead of a partial
                // macro list.
                Type thisType = Type.GetType(MYNAMESPACE);
                // Type.GetType returns null when MYNAMESPACE names no loadable type. The logger
                // receives whatever value it returns.
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch record of form12bb master", ex, thisType, SylaTec.ExceptionHandler.ExceptionType.DataErrorException);
                return null;
            }
        }
    }
}
