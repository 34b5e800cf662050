/*
 * Builds the HTML for a Form 12BAA particulars table for one employee over a financial-year span,
 * filled from that employee's expense records. The method loads expenses from 1 April of the start
 * year to 31 March of the end year. It splits the house-type records into three groups by payment
 * type and let-out flag, and writes one numbered section per group: tax deducted at source, tax
 * collected at source, and loss under house property. Each section's serial-number cell gets a
 * rowspan computed from its group size up front, so the rows appended later for that group must
 * match that count. The MadeOrDec argument picks the amount field shown in every amount cell of
 * all three sections.
 */
using DaldeNix.DAL;
using DraroTro.BO.Tax;
using DraroTro.BO;
using DraroTro.DAL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using DaldeNix.DAL.Tax;

namespace DaldeNix.BLL.Tax
{
    public partial class Form16Manager
    {
        /// <summary>
        /// Static and not readonly, so one value is shared by all instances and any caller can
        /// reassign it.
        /// </summary>
        public static string MODULENAME = "Form 16";

        #region "Public Methods"


        #region "FORM 12BAA"

        /// <summary>
        /// Returns the whole table as one markup string for the caller to embed. FromPeriod and
        /// ToPeriod are calendar years, and the employee comes from objStandardFilters.EmployeeID.
        /// A group with no records still gets its heading, column-header and letter rows, so every
        /// section always appears.
        /// </summary>
        private string Form12BAATableBuilder(StandardFilters objStandardFilters, int FromPeriod, int ToPeriod, string MadeOrDec)
        {
            // Replaces the instance's database helper fields with new objects bound to the current
            // mCompanyCode. The new objects stay assigned after the method returns, so other
            // members of this class then see them.
            objSalarySlipDB = new SalarySlipDB(mCompanyCode);
            objExpenceDB = new ExpensesDB(mCompanyCode, objSpineUserIdentity);

            StringBuilder sbFillData = new StringBuilder();

            // The span runs from April to March. For example, FromPeriod 2023 and ToPeriod 2024
            // give 1 April 2023 to 31 March 2024.
            DateTime FromDate = new DateTime(FromPeriod, 4, 1);
            DateTime ToDate = new DateTime(ToPeriod, 3, 31);

            // EmployeeID goes through Convert.ToInt32, so a value that cannot be converted throws
            // here before any markup is built.
            List<Expenses> lstForm12BA = objExpenceDB.GetList(Convert.ToInt32(objStandardFilters.EmployeeID), FromDate, ToDate, "");
            // A null result becomes an empty list, so the filters and loops below run over zero
            // records instead of failing.
            if (lstForm12BA == null)
            {
                lstForm12BA = new List<Expenses>();
            }

            // The codes are compared exactly and case-sensitively. Only type "H" records reach the
            // table. Payment "U" with let-out "Y" feeds section 2, payment "L" with let-out "Y"
            // feeds section 3, and payment "U" with let-out "N" feeds section 1. Any other
            // combination, such as payment "L" with let-out "N", appears nowhere.
            List<Expenses> lstHouseRentPaidUOut = lstForm12BA.Where(a => a.type_of_payment == "U" && a.type == "H" && a.IsHouseLetOut == "Y").ToList();
            List<Expenses> lstHouseRentPaidLOut = lstForm12BA.Where(a => a.type_of_payment == "L" && a.type == "H" && a.IsHouseLetOut == "Y").ToList();
            List<Expenses> lstHouseRentPaidSelfOccupied = lstForm12BA.Where(a => a.type_of_payment == "U" && a.type == "H" && a.IsHouseLetOut == "N").ToList();

            // The three fixed rows of each section are the heading row that holds the serial cell,
            // the column-header row and the letter row.
            int RowCountRemovePrevious = 3;
            // ToList never yields null, so each rowspan is 3 plus the group's record count. For
            // example, two records give a rowspan of 5. The variable names are paired with groups
            // as written: this one counts lstHouseRentPaidUOut and is used by section 2.
            int RowCountHouseRentPaidLOut = RowCountRemovePrevious + (lstHouseRentPaidUOut != null ? lstHouseRentPaidUOut.Count() : 1);
            int RowCountHouseRentPaidSelfOccupied = RowCountRemovePrevious + (lstHouseRentPaidSelfOccupied != null ? lstHouseRentPaidSelfOccupied.Count() : 1);
            int RowCountLossUnderHouse = RowCountRemovePrevious + (lstHouseRentPaidLOut != null ? lstHouseRentPaidLOut.Count() : 1);


            // The table is laid out on an eight-column grid: one serial-number column plus seven
            // detail columns. The head stays empty and every row goes in the body.
            sbFillData.AppendLine("<table class=\"table m-t-50 w-100\" style=\"border: 0px;\">");
            sbFillData.AppendLine("<thead>");
            sbFillData.AppendLine("</thead>");
            sbFillData.AppendLine("<tbody>");
            // The title cell spans all eight columns, so it sits above the serial column as well.
            sbFillData.AppendLine("<tr class=\"text-center\">");
            sbFillData.AppendLine("<td class=\"col-lg-12\" colspan=\"8\">");
            sbFillData.AppendLine("<h4 class=\"text-black text-left\">DETAILS OF PARTICULARS FOR THE PURPOSES");
            sbFillData.AppendLine("OF SUB-SECTION (2B) OF SECTION 192 </h4>");
            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("</tr>");

            // The particulars cell spans eight columns after the serial cell. Browsers clamp or
            // extend the row, so this does not shift later rows.
            sbFillData.AppendLine("<tr>");
            sbFillData.AppendLine("<td class=\"col-lg-1\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">S. No</p>");
            sbFillData.AppendLine("</td>");

            sbFillData.AppendLine("<td class=\"col-lg-5 text-center\" colspan=\"8\">");
            sbFillData.AppendLine("<p class=\"text-black text-left\">Particulars</p>");
            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("</tr>");

            sbFillData.AppendLine("<tr>");
            sbFillData.AppendLine("<td class=\"col-lg-1\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">(1)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-5 text-center\" colspan=\"8\">");
            sbFillData.AppendLine("<p class=\"text-black text-left\">(2)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("</tr>");
            #region "HouseRent Self Occupied Remove"

            #region "Details of other Tax Deducted at Source"

            // This serial cell covers the heading, header, letter and record rows of section 1
            // through RowCountHouseRentPaidSelfOccupied. A row added inside this section without
            // updating that count would misalign the serial column.
            sbFillData.AppendLine("<tr>");
            sbFillData.AppendLine(string.Format("<td class=\"col-lg-1\" rowspan=\"{0}\">", RowCountHouseRentPaidSelfOccupied));
            sbFillData.AppendLine("<p class=\"text-black text-center\">1</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-5\" colspan=\"8\">");
            sbFillData.AppendLine("<h4 class=\"text-black text-left\">Details of other Tax Deducted at Source</h4>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("</tr>");
            // Seven single-column headers fill the seven detail columns beside the spanning serial
            // cell.
            sbFillData.AppendLine("<tr>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">Section under which tax deducted at source</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">Name of deductor</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">Address of Deductor</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">TAN of deductor </p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">Amount of tax deducted</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">Amount of income received / credited</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">Any other relevant details</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("</tr>");

            sbFillData.AppendLine("<tr>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">(a)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">(b)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">(c)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">(d) </p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">(e)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">(f)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">(g)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("</tr>");

            // Each self-occupied record gives one row. Its first four cells, under the section,
            // deductor name, address and TAN headers, are written blank.
            foreach (Expenses objExpenses in lstHouseRentPaidSelfOccupied)
            {
                sbFillData.AppendLine("<tr>");
                sbFillData.AppendLine("<td class=\"col-lg-2\">");
                sbFillData.AppendLine("<p class=\"text-black text-left\"></p>");

                sbFillData.AppendLine("</td>");
                sbFillData.AppendLine("<td class=\"col-lg-2\">");
                sbFillData.AppendLine("<p class=\"text-black text-center\"></p>");

                sbFillData.AppendLine("</td>");
                sbFillData.AppendLine("<td class=\"col-lg-2\">");
                sbFillData.AppendLine("<p class=\"text-black text-center\"></p>");

                sbFillData.AppendLine("</td>");
                sbFillData.AppendLine("<td class=\"col-lg-2\">");
                sbFillData.AppendLine("<p class=\"text-black text-center\"></p>");

                sbFillData.AppendLine("</td>");
                sbFillData.AppendLine("<td class=\"col-lg-2\">");

                // MadeOrDec must equal "D" exactly to show decamt. Any other value, including null
                // or "d", shows amt. The same rule repeats in the other two sections.
                if (MadeOrDec == "D")
                {
                    sbFillData.AppendLine(string.Format("<p class=\"text-black text-center\">{0}</p>", objExpenses.decamt));
                }
                else
                {
                    sbFillData.AppendLine(string.Format("<p class=\"text-black text-center\">{0}</p>", objExpenses.amt));
                }
                sbFillData.AppendLine("</td>");
                sbFillData.AppendLine("<td class=\"col-lg-2\">");
                // RecrAmtFromEmp is formatted as is, with no HTML encoding, under the income
                // received column.
                sbFillData.AppendLine(string.Format("<p class=\"text-black text-center\">{0}</p>", objExpenses.RecrAmtFromEmp));
                sbFillData.AppendLine("</td>");
                sbFillData.AppendLine("<td class=\"col-lg-2\">");

                // Free-text fields are HTML-encoded so characters such as < or & in stored text
                // show as text and do not alter the table structure.
                sbFillData.AppendLine("<p class=\"text-black text-center\">" + WebUtility.HtmlEncode(objExpenses.nar) + "</p>");
                sbFillData.AppendLine("</td>");
                sbFillData.AppendLine("</tr>");
            }

            #endregion

            #region "Room Rent Tenent"

            // The spacer row comes before the next section's serial cell, so it is not counted in
            // that section's rowspan.
            sbFillData.AppendLine("<tr>");
            sbFillData.AppendLine("<td colspan=\"8\"></td>");
            sbFillData.AppendLine("</tr>");
            
            sbFillData.AppendLine("<tr>");
            // Section 2's serial cell uses RowCountHouseRentPaidLOut, which was computed from the
            // lstHouseRentPaidUOut count and so matches the loop below.
            sbFillData.AppendLine(string.Format("<td class=\"col-lg-1\" rowspan=\"{0}\">", RowCountHouseRentPaidLOut));
            sbFillData.AppendLine("<p class=\"text-black text-center\">2</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-5\" colspan=\"8\">");
            sbFillData.AppendLine("<h4 class=\"text-black text-left\">Details of Tax Collected at Source –</h4>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("</tr>");
            sbFillData.AppendLine("<tr>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">Section under which tax collected at source</p>");

            sbFillData.AppendLine("</td>");
            // The name column spans two columns, so six headers fill the seven detail columns.
            // Record rows repeat this colspan to keep their cells aligned.
            sbFillData.AppendLine("<td class=\"col-lg-2\" colspan=\"2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">Name of collector </p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">Address of collector</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">TAN of collector</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">Amount of tax collector (Rs.)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">Any other relevant details</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("</tr>");

            sbFillData.AppendLine("<tr>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">(a)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\" colspan=\"2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">(b)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">(c)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">(d)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">(e)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">(f)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("</tr>");

            // With zero records the loop body would not run anyway, so the header rows stand alone
            // either way.
            if (lstHouseRentPaidUOut.Count > 0)
            {
                foreach (Expenses objExpenses in lstHouseRentPaidUOut)
                {
                    #region "expenses HouseRent paid landload"

                    sbFillData.AppendLine("<tr>");
                    sbFillData.AppendLine("<td class=\"col-lg-2\">");
                    // Remark is printed under the section-under-which-collected header.
                    sbFillData.AppendLine("<p class=\"text-black text-center\">" + WebUtility.HtmlEncode(objExpenses.Remark) + "</p>");

                    sbFillData.AppendLine("</td>");
                    sbFillData.AppendLine("<td class=\"col-lg-2\" colspan=\"2\">");
                    sbFillData.AppendLine("<p class=\"text-black text-center\">" + WebUtility.HtmlEncode(objExpenses.HOwnerName) + "</p>");

                    sbFillData.AppendLine("</td>");
                    sbFillData.AppendLine("<td class=\"col-lg-2\">");

                    // The four address parts are joined with single spaces before encoding. Blank
                    // parts therefore leave runs of spaces, which HTML rendering collapses.
                    sbFillData.AppendLine("<p class=\"text-black text-center\">" + WebUtility.HtmlEncode(objExpenses.HOwnerAdd1 + " " + objExpenses.HOwnerAdd2 + " " + objExpenses.HOwnerAdd3 + " " + objExpenses.HOwnerAdd4) + "</p>");

                    sbFillData.AppendLine("</td>");
                    sbFillData.AppendLine("<td class=\"col-lg-2\">");

                    // HOwnerPan is printed in the column headed TAN of collector.
                    sbFillData.AppendLine("<p class=\"text-black text-center\">" + WebUtility.HtmlEncode(objExpenses.HOwnerPan) + "</p>");

                    sbFillData.AppendLine("</td>");
                    sbFillData.AppendLine("<td class=\"col-lg-2\">");

                    // The selected amount goes under the tax-collected header. Only amt or decamt
                    // is ever shown, never both.
                    if (MadeOrDec == "D")
                    {
                        sbFillData.AppendLine(string.Format("<p class=\"text-black text-center\">{0}</p>", objExpenses.decamt));
                    }
                    else
                    {
                        sbFillData.AppendLine(string.Format("<p class=\"text-black text-center\">{0}</p>", objExpenses.amt));
                    }

                    sbFillData.AppendLine("</td>");
                    sbFillData.AppendLine("<td class=\"col-lg-2\">");
                    sbFillData.AppendLine("<p class=\"text-black text-center\">" + WebUtility.HtmlEncode(objExpenses.nar) + "</p>");

                    sbFillData.AppendLine("</td>");
                    sbFillData.AppendLine("</tr>");

                    #endregion
                }
            }

            #endregion

            #region "Loss Under Roomrent"

            // The spacer separates section 2's last row from section 3 and sits outside section
            // 3's rowspan.
            sbFillData.AppendLine("<tr>");
            sbFillData.AppendLine("<td colspan=\"8\"></td>");
            sbFillData.AppendLine("</tr>");

            sbFillData.AppendLine("<tr>");
            // Section 3's serial cell uses RowCountLossUnderHouse, which was computed from the
            // lstHouseRentPaidLOut count that the loop below iterates.
            sbFillData.AppendLine(string.Format("<td class=\"col-lg-1\" rowspan=\"{0}\">", RowCountLossUnderHouse));
            sbFillData.AppendLine("<p class=\"text-black text-center\">3</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-5\" colspan=\"8\">");
            sbFillData.AppendLine("<h4 class=\"text-black text-left\">Loss under the head “Income from house property”</h4>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("</tr>");
            sbFillData.AppendLine("<tr>");
            // Colspans of 4 and 3 add up to the seven detail columns. The letter row and each
            // record row reuse the same split.
            sbFillData.AppendLine("<td class=\"col-lg-2\" colspan=\"4\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">Amount (Rs.) </p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\" colspan=\"3\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">Details </p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("</tr>");

            sbFillData.AppendLine("<tr>");
            sbFillData.AppendLine("<td class=\"col-lg-2\" colspan=\"4\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">(a)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("<td class=\"col-lg-2\" colspan=\"3\">");
            sbFillData.AppendLine("<p class=\"text-black text-center\">(b)</p>");

            sbFillData.AppendLine("</td>");
            sbFillData.AppendLine("</tr>");

            // Each let-out record with payment "L" adds one amount-and-details row.
            foreach (Expenses objExpenses in lstHouseRentPaidLOut)
            {
                #region "expenses"

                sbFillData.AppendLine("<tr>");
                sbFillData.AppendLine("<td class=\"col-lg-2\" colspan=\"4\">");

                // The same "D" check as above decides between decamt and amt for the loss amount.
                if (MadeOrDec == "D")
                {
                    sbFillData.AppendLine(string.Format("<p class=\"text-black text-center\">{0}</p>", objExpenses.decamt));
                }
                else
                {
                    sbFillData.AppendLine(string.Format("<p class=\"text-black text-center\">{0}</p>", objExpenses.amt));
                }

                sbFillData.AppendLine("</td>");
                sbFillData.AppendLine("<td class=\"col-lg-2\" colspan=\"3\">");
                // Narration goes in the details cell, encoded like the other free text.
                sbFillData.AppendLine("<p class=\"text-black text-center\">" + WebUtility.HtmlEncode(objExpenses.nar) + "</p>");

                sbFillData.AppendLine("</td>");
                sbFillData.AppendLine("</tr>");

                #endregion
            }

            #endregion

            // All three sections sit in one body, closed once after the last section.
            sbFillData.AppendLine("</tbody>");
            sbFillData.AppendLine("</table>");

            #endregion

            // The string is built fresh on each call and nothing is cached, so the next call
            // queries and rebuilds again.
            return sbFillData.ToString();
        }

        #endregion 
        #endregion
    }
}
