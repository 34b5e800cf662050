/*
 * Builds the Form 12BA perquisite valuation table as an HTML string and supplies related Form 16
 * helpers. TableBuilder loads the employee's expense claims for an April-to-March span, then walks
 * the given perquisite rows in order. For taxable LTA and medical rows it replaces the stored
 * values with claimed totals, and it carries their excess into the total row. ReturnColumnAmtNew
 * turns a setup key into a salary column and reads that column's amount from the report writer for
 * the same span. The remaining members pass an old-format employee count through to the data layer
 * and build a year-dependent list of macro field names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
//███ Start User define NameSpace  ███
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BLL;
using DraroTro.BO;
using DaldeNix.DAL;
using DaldeNix.DAL.ReportWriter;
using DaldeNix.DAL.Tax;
using SpinePayCommon.BLL;
using DraroTro.DAL;
using DraroTro.BO.Tax;
using Microsoft.VisualBasic;
//███ End User define NameSpace  ███

namespace DaldeNix.BLL.Tax
{
   public partial class Form16Manager
   {
        #region ---------------Private Methods (Form 12BA)--------------------

        /// <summary>
        /// This Method handles the building Form12BA html table
        /// </summary>
        private string TableBuilder(StandardFilters objStandardFilters, 
            List<DraroTro.BO.Tax.Form12BA> lstForm12BA, int FromPeriod, int ToPeriod)
        {
            // These assign shared fields rather than locals, and the formatData calls further down
            // depend on objSalarySlipDB being set here.
            objSalarySlipDB = new DaldeNix.DAL.SalarySlipDB(mCompanyCode);
            objExpenceDB = new ExpensesDB(mCompanyCode, objSpineUserIdentity);

            StringBuilder sb = new StringBuilder();
            // The two year arguments are turned into a financial-year range: 1 April of FromPeriod
            // through 31 March of ToPeriod.
            DateTime FromDate = new DateTime(FromPeriod, 4, 1);
            DateTime Todate = new DateTime(ToPeriod, 3, 31);
            List<Expenses> lstExpense = objExpenceDB.GetList(Convert.ToInt32(objStandardFilters.EmployeeID), FromDate, Todate, "");
            // An empty list stands in for a missing result, so the Where/Sum calls below total to
            // zero instead of throwing.
            if (lstExpense == null) lstExpense = new List<Expenses>();

            sb.Append("<table class='table m-t-50' style='border: 0px; '>");
            sb.Append("<thead>");

            sb.Append("</thead>");
            sb.Append("<tbody>");

            //Row 1
            sb.Append("<tr>");
            sb.Append("<td class='col-lg-1'>8)</td>");//Max Width 40 px (1 char=5px)
            sb.Append("<td class='col-lg-5'>");
            sb.Append("<p class='text-black text-left'>Valuation of Perquisites</p>");
            sb.Append("</td>");
            sb.Append("<td class='col-lg-6' colspan='3'>");
            sb.Append("<p class='text-black text-left'></p>");
            sb.Append("</td>");
            sb.Append("</tr>");

            //Row 2
            sb.Append("<tr>");
            sb.Append("<td class='col-lg-1'>");//Max Width 40 px (1 char=5px)
            sb.Append("<p class='text-black text-center'>S. No</p>");
            sb.Append("</td>");
            sb.Append("<td class='col-lg-5'>");
            sb.Append("<p class='text-black text-left'>Nature of perquisite (see rule 3)</p>");
            sb.Append("</td>");
            sb.Append("<td class='col-lg-2'>");//Max Width 130 px (1 char=5px)
            sb.Append("<p class='text-black text-left'>Value of perquisite as per rules (Rs.)</p>");
            sb.Append("</td>");
            sb.Append("<td class='col-lg-2'>");//Max Width 130 px (1 char=5px)
            sb.Append("<p class='text-black text-left'>Amount, if any recovered from the employee (Rs.)</p>");
            sb.Append("</td>");
            sb.Append("<td class='col-lg-2'>");//Max Width 130 px (1 char=5px)
            sb.Append("<p class='text-black text-left'>Amount of perquisite chargeable to tax (3)-(4) (Rs.)</p>");
            sb.Append("</td>");
            sb.Append("</tr>");

            //Row 3
            sb.Append("<tr>");
            sb.Append("<td class='col-lg-1'>");//Max Width 40 px (1 char=5px)
            sb.Append("<p class='text-black text-center'>(1)</p>");
            sb.Append("</td>");
            sb.Append("<td class='col-lg-5'>");
            sb.Append("<p class='text-black text-left'>(2)</p>");
            sb.Append("</td>");
            sb.Append("<td class='col-lg-2'>");//Max Width 130 px (1 char=5px)
            sb.Append("<p class='text-black text-center'>(3)</p>");
            sb.Append("</td>");
            sb.Append("<td class='col-lg-2'>");//Max Width 130 px (1 char=5px)
            sb.Append("<p class='text-black text-center'>(4)</p>");
            sb.Append("</td>");
            sb.Append("<td class='col-lg-2'>");//Max Width 130 px (1 char=5px)
            sb.Append("<p class='text-black text-center'>(5)</p>");
            sb.Append("</td>");
            sb.Append("</tr>");

            double _ACT_LTAAmt_M = 0; double _ACT_MedAmt_M = 0;
            // The taxable LTA and medical excess builds up across the rows, so that the total row
            // after them includes it.
            double Wages_Perks_TaxableAmt = 0;

            for (int i = 0; i < lstForm12BA.Count; i++)
            {
                double Wages_Perks_Amt = 0;
                double Wages_Perks_RecrAmt = 0;

                if (lstForm12BA[i].PerkName == "Taxable LTA")
                {
                    // This sums the amount of every expense of type "L" with payment type "T"; if
                    // no rows match, the sum is zero.
                    Wages_Perks_Amt = Convert.ToDouble(lstExpense.Where(x => x.type == "L" && x.type_of_payment == "T")?.Sum(a => a.amt));
                    Wages_Perks_RecrAmt = Convert.ToDouble(lstExpense.Where(x => x.type == "L" && x.type_of_payment == "T")?.Sum(a => a.RecrAmtFromEmp));
                    //If LTA is Less than Allowed then show Allowed LTA
                    Wages_Perks_Amt = Wages_Perks_Amt + Wages_Perks_RecrAmt + _ACT_LTAAmt_M;
                    // The shown value never drops below the row's PerkValue, so the excess added
                    // below is never negative. For example, a claim of 8000 plus 2000 recovered,
                    // against a PerkValue of 12000, shows 12000 and adds 0; against a PerkValue of
                    // 7000 it shows 10000 and adds 3000.
                    Wages_Perks_Amt = Math.Max(Wages_Perks_Amt, lstForm12BA[i].PerkValue);
                    Wages_Perks_TaxableAmt = Wages_Perks_TaxableAmt + (Wages_Perks_Amt - lstForm12BA[i].PerkValue);
                }
                else if (lstForm12BA[i].PerkName == "Taxable Medical")
                {
                    // This is the same calculation as the LTA branch, but over expenses of type
                    // "M".
                    Wages_Perks_Amt = Convert.ToDouble(lstExpense.Where(x => x.type == "M" && x.type_of_payment == "T")?.Sum(a => a.amt));
                    Wages_Perks_RecrAmt = Convert.ToDouble(lstExpense.Where(x => x.type == "M" && x.type_of_payment == "T")?.Sum(a => a.RecrAmtFromEmp));

                    //If Med is Less than Allowed then show Allowed Med
                    Wages_Perks_Amt = Wages_Perks_Amt + Wages_Perks_RecrAmt + _ACT_MedAmt_M;
                    Wages_Perks_Amt = Math.Max(Wages_Perks_Amt, lstForm12BA[i].PerkValue);
                    Wages_Perks_TaxableAmt = Wages_Perks_TaxableAmt + (Wages_Perks_Amt - lstForm12BA[i].PerkValue);
                }
                else if (lstForm12BA[i].PerkName == "Total value of perquisites")
                {
                    // Only excess from LTA and medical rows that come earlier in lstForm12BA is
                    // included, because Wages_Perks_TaxableAmt is built up in list order.
                    Wages_Perks_Amt = lstForm12BA[i].PerkValue + _ACT_LTAAmt_M + _ACT_MedAmt_M + Wages_Perks_TaxableAmt;
                }
                else
                {
                    // Ordinary rows show PerkValue plus RecoveredAmt as the gross value, so column
                    // 5 subtracts the recovery back out. For example, PerkValue 500 with
                    // RecoveredAmt 100 shows 600, 100 and 500.
                    Wages_Perks_Amt = Wages_Perks_Amt + lstForm12BA[i].PerkValue;
                    Wages_Perks_Amt = Wages_Perks_Amt + lstForm12BA[i].RecoveredAmt;
                }

                // Before the twentieth data row (index 19), three borderless blank rows are
                // inserted as vertical spacing.
                if (i == 19)
                {
                    sb.Append("<tr><td colspan='5' style='border:0px;'>&nbsp;</td></tr>");
                    sb.Append("<tr><td colspan='5' style='border:0px;'>&nbsp;</td></tr>");
                    sb.Append("<tr><td colspan='5' style='border:0px;'>&nbsp;</td></tr>");
                }
                //Row 3
                sb.Append("<tr>");
                sb.Append("<td class='col-lg-1'>");//Max Width 40 px (1 char=5px)
                // The serial number is the row's position in the list, counted from 1.
                sb.Append("<p class='text-black text-center'>" + (i + 1) + "</p>");
                sb.Append("</td>");
                sb.Append("<td class='col-lg-5'>");
                sb.Append("<p class='text-black text-left'>" + "" + lstForm12BA[i].PerkName + "</p>");
                sb.Append("</td>");
                sb.Append("<td class='col-lg-2'>");//Max Width 130 px (1 char=5px)
                sb.Append("<p class='text-black text-center'>" + objSalarySlipDB.formatData(Wages_Perks_Amt, 11, "") + "</p>");
                sb.Append("</td>");
                sb.Append("<td class='col-lg-2'>");//Max Width 130 px (1 char=5px)
                // If column 3 is zero, the recovered column also shows zero, so column 5 cannot
                // turn negative. LTA and medical rows use the row's RecoveredAmt here, not the
                // expense recovery summed above.
                sb.Append("<p class='text-black text-center'>" + objSalarySlipDB.formatData(Wages_Perks_Amt == 0 ? 0 : lstForm12BA[i].RecoveredAmt, 11, "") + "</p>");
                sb.Append("</td>");
                sb.Append("<td class='col-lg-2'>");//Max Width 130 px (1 char=5px)
                sb.Append("<p class='text-black text-center'>" + objSalarySlipDB.formatData((Wages_Perks_Amt - (Wages_Perks_Amt == 0 ? 0 : lstForm12BA[i].RecoveredAmt)), 11, "") + "</p>");
                sb.Append("</td>");
                sb.Append("</tr>");
            }

            sb.Append("</tbody></table>");

            return sb.ToString();
        }
        /// <summary>
        /// Resolves the setup key to a column code and returns that column's value from the first
        /// report-writer row for the April-to-March span, or 0 when there is no data.
        /// </summary>
        private double ReturnColumnAmtNew(StandardFilters objStandardFilters, int FromPeriod, int ToPeriod, string setup)
        {
            double Amt = 0;

            Dictionary<string, string> DictRow = null;

            List<string> lstParam = new List<string>();
            lstParam.Add(setup);
            objColumnSetupDB = new ColumnSetupDB(mCompanyCode);
            // The setup key is passed as the only filter value. First() below throws if no column
            // setup matches it.
            List<SpinePayCommon.BO.ColumnSetup> lstColumnSetup = objColumnSetupDB.GetList(lstParam, false);

            string GivenCol = lstColumnSetup.First().col_code;

            DictRow = new Dictionary<string, string>();
            // The letter in the column code decides which salary source the report writer reads
            // the column from. A code with none of the three letters leaves the dictionary empty.
            if (GivenCol.Contains("a")) DictRow.Add(GivenCol, "ALLOWSAL.S");
            if (GivenCol.Contains("d")) DictRow.Add(GivenCol, "DEDSAL.S");
            if (GivenCol.Contains("v")) DictRow.Add(GivenCol, "VARSAL.S");


            // Years become year-month period codes, for example 2020 gives 202004 and 2021 gives
            // 202103, which covers April through the following March.
            FromPeriod = Convert.ToInt32(string.Format("{0}04", FromPeriod));
            ToPeriod = Convert.ToInt32(string.Format("{0}03", ToPeriod));

            objReportWriterDB = new ReportWriterDB(mCompanyCode);
            DataTable DtResult = objReportWriterDB.GetReportWriter(DictRow, objStandardFilters, objSpineUserIdentity, null, null, FromPeriod, ToPeriod);
            if (DtResult != null && DtResult.Rows.Count > 0)
            {
                // Appending "" turns a DBNull into an empty string, which Conversion.Val reads as
                // 0. Val also parses only the leading numeric part of the text.
                Amt = Convert.ToDouble(Conversion.Val(DtResult.Rows[0][GivenCol] + ""));
            }

            return Amt;
        }
        #endregion---------------Private Methods (Form 12BA)--------------------
       
        
        /// <summary>
        /// A new Form16DB is created on each call, and the count comes straight from the data
        /// layer.
        /// </summary>
        public int GetOldFormatEmpCount(StandardFilters objStandardFilters, int fromYear)
        {
            objForm16DB = new Form16DB(mCompanyCode, objSpineUserIdentity);
            return objForm16DB.GetOldFormatEmpCount(objStandardFilters, fromYear);
        }


        /// <summary>
        /// Builds the list of macro field names. The five Exe_Amt fields are always in the list,
        /// and the rest depend on the year and format flag.
        /// </summary>
        List<MacroMaster> GetZeroMacroToHide(int fromYear, bool IsNew)
        {
            List<MacroMaster> _macroMasterList = new List<MacroMaster>();

            _macroMasterList.Add(new MacroMaster() { FieldName = "Exe_Amt1"});
            _macroMasterList.Add(new MacroMaster() { FieldName = "Exe_Amt2" });
            _macroMasterList.Add(new MacroMaster() { FieldName = "Exe_Amt3" });
            _macroMasterList.Add(new MacroMaster() { FieldName = "Exe_Amt4" });
            _macroMasterList.Add(new MacroMaster() { FieldName = "Exe_Amt5" });

            // The new set applies from 2019 onward, and also to 2018 when IsNew is true. For
            // example, 2018 with IsNew false, or any earlier year, gets D88 and SurCharge instead.
            // The single & evaluates both sides, which makes no difference here because both are
            // plain bool checks.
            if ((fromYear == 2018 & IsNew == true) || (fromYear >= 2019))
            {
                _macroMasterList.Add(new MacroMaster() { FieldName = "dedvi_agramt10" });
                _macroMasterList.Add(new MacroMaster() { FieldName = "dedvi_agramt11" });
                _macroMasterList.Add(new MacroMaster() { FieldName = "dedvi_agramt12" });
                _macroMasterList.Add(new MacroMaster() { FieldName = "dedvi_agramt13" });
                _macroMasterList.Add(new MacroMaster() { FieldName = "dedvi_agramt14" });
                _macroMasterList.Add(new MacroMaster() { FieldName = "dedvi_agramt15" });
                _macroMasterList.Add(new MacroMaster() { FieldName = "dedvi_agramt16" });
                _macroMasterList.Add(new MacroMaster() { FieldName = "dedvi_agramt17" });
            }
            else
            {
                _macroMasterList.Add(new MacroMaster() { FieldName = "D88" });
                _macroMasterList.Add(new MacroMaster() { FieldName = "SurCharge" });
            }
            return _macroMasterList;
        }
    }
}
