/*
 * Writes the Form 24Q salary-details annexure as a comma-separated file. The file has two header
 * rows, column titles and then field reference numbers, followed by one row per Form 16 record in
 * the financial year. The single method loads the Form 16 records for the April-to-March span,
 * orders them by the employee's regime flag in some years, and reads app setup values,
 * previous-job salaries and superannuation records once before the loop. For each record it
 * queries two kinds of expense entries and appends columns in a fixed order; the values depend on
 * the regime flag, the "PrevJob" setup and the options on the Form24Q object. The text is built in
 * memory and only then written over any existing file, and any exception is logged and returned as
 * false.
 */
using SylaTec;
using DaldeNix.DAL.Tax;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BLL.EmployeeInfo;
using DraroTro.BO;
using DraroTro.BO.EmployeeInfo;
using DraroTro.BO.Tax;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DaldeNix.BLL.Tax
{
    #region "Class : Form24QManager.cs"
    public partial class Form24QManager
    {
        /// <summary>
        /// Summary:: To create Form 24Q Annexture.
        /// </summary>
        /// <param name="objForm24Q">Form24Q object.</param>
        public bool generate24QAnnexureReport(Form24Q objForm24Q, string filePath, string fileName, ref string ErrMsg)
        {
            // Sr is the running line number written as the first column of each data row. It rises
            // in step with i, so within one call the two always hold the same value.
            int Sr = 0;
            // Every field is followed by this comma, including the last field of each row, so rows
            // end with a trailing delimiter. Header labels that contain commas are wrapped in
            // quotes with their delimiter built in, and those lines add no separate delm.
            string delm = ",";

            try
            {
                // The expenses data access object is a class field and is replaced on every call.
                // It is created here, before the loop, because each employee row queries it twice,
                // once for rent entries and once for lender entries.
                objExpensesDB = new ExpensesDB(mCompanyCode, objSpineUserIdentity);

                // The filter passed to the Form 16 lookup is restricted to the company id on the
                // form.
                StandardFilters oFilters = new StandardFilters();
                oFilters.CompId = Convert.ToString(objForm24Q.CompId);

                int fy = Convert.ToInt32(objForm24Q.FromYear.ToString() + objForm24Q.ToYear.ToString());
                // Joins the start year with the last two digits of the end year. For example,
                // FromYear 2023 and ToYear 2024 give "2023" + "24" = 202324. The value is used
                // only to choose which regime flag orders the list.
                int forYear = Convert.ToInt32(objForm24Q.FromYear.ToString() + objForm24Q.ToYear.ToString().Substring(2));
                TaxProjectionManager objTaxManager = new TaxProjectionManager(objSpineUserIdentity);
                var objFrom16 = new Form16Manager(objSpineUserIdentity);
                // Fetches Form 16 records from the first day of April of FromYear to the last day
                // of March of ToYear. A null result is allowed and skips the whole data section,
                // which leaves a file with only the two header rows.
                var objForm16List = objFrom16.GetList(oFilters, SylaTec.CommonFunctions.GetStartDateOfMonth(SylaTec.CommonFunctions.MonthYear(objForm24Q.FromYear, 4)), SylaTec.CommonFunctions.GetLastDateOfMonth(SylaTec.CommonFunctions.MonthYear(objForm24Q.ToYear, 3)), null);
                // Orders rows by the regime flag for the matching year so that employees on the
                // same regime sit together. Only years 202021 to 202324 are sorted; any other year
                // keeps the order returned by GetList. OrderBy is stable, so employees with equal
                // flags keep their relative order.
                if (forYear == 202021 && objForm16List != null)
                    objForm16List = objForm16List.OrderBy(x => x.objEmployee.Taxregime_2021).ToList();
                else if (forYear == 202122 && objForm16List != null)
                    objForm16List = objForm16List.OrderBy(x => x.objEmployee.Taxregime_2122).ToList();
                else if (forYear == 202223 && objForm16List != null)
                    objForm16List = objForm16List.OrderBy(x => x.objEmployee.Taxregime_2223).ToList();
                else if (forYear == 202324 && objForm16List != null)
                    objForm16List = objForm16List.OrderBy(x => x.objEmployee.Taxregime_2324).ToList();


                // The "Form16" setup group is read once and queried several times below: for the
                // "IncPrevSalForm24Q" and "PrevJob" values and, inside the loop, for "Form16Date".
                List<AppSetUp> lstSetups = new AppSetUpManager(objSpineUserIdentity).GetList("Form16", false);
                // Previous-job and superannuation records are loaded in full once and then
                // filtered per employee in the loop, which avoids one query per row.
                List<PreviousJobSalary> objPrevJob = new PreviousJobSalaryManager(objSpineUserIdentity).GetList();
                List<SuperAnnuation> objSuper = new SuperAnnuationManager(objSpineUserIdentity).GetList();

                int IncPrevSalForm24Q = 0;
                // TryParse leaves the value at 0 when the setup is missing or not an integer.
                int.TryParse(AppSetUpManager.GetSetupValue(lstSetups, "IncPrevSalForm24Q"), out IncPrevSalForm24Q);

                int isNilTax = 0;
                // When the "PrevJob" setup parses to 1, every row zeroes the previous employer's
                // salary and tax. The tax columns then use the plain tax, surcharge, cess and
                // payable values instead of the "WithPrev" figures.
                int.TryParse(AppSetUpManager.GetSetupValue(lstSetups, "PrevJob"), out isNilTax);

                // sbOldHeader holds the two header rows. sbHeader receives a copy of them and then
                // the data rows, and it is the text that is finally written to disk.
                StringBuilder sbOldHeader = new StringBuilder();
                StringBuilder sbHeader = new StringBuilder();
                // The title row lists one column per value that each data row appends, in the same
                // order. Adding or removing a column needs a matching change in the
                // reference-number row and in every branch of the row code, because each branch
                // must emit the same number of fields to keep later columns aligned.
                sbOldHeader.Append("Line Number");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Record Type");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Batch Number");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Salary Details  Record No (Serial Number of Employee)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Mode");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Filler7");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Employee PAN");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("PAN Ref. No.");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Name of Employee");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Category of Employee");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Period of Employment From - Date");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Period of Employment To - Date");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Total amount of salary (338 + 339)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Filler8");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Count of 'Salary Details - Section 16 Detail' Records associated with this Deductee");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Gross Total of 'Total Deduction under section 16' under associated 'Salary Details - Section 16 Detail'");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Income chargeable under the head Salaries");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Income (including admissible loss from house property) under any head other than income under the head \"salaries\" offered for TDS [section 192 (2B)]");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Gross Total Income (351 + 352 + 354)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Last Gross Total Income (Used for Verification) (Not applicable)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Count of 'Salary Details - Chapter VI-A Detail' Records  associated with Deductee - Chapter VIA Detail");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Gross Total of 'Amount deductible under provisions of chapter VI-A' under associated 'Salary Details - Chapter VIA Detail'");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Total Taxable Income (355-379)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Income Tax on Total Income");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Surcharge");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Education Cess");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Income Tax Relief u/s 89 when salary etc is paid in arrear or advance");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Net Income Tax payable [368+370+371-(369+372)]");
                sbOldHeader.Append(delm);
                // This label contains commas, so it is quoted, and its trailing comma is included
                // in the format string instead of coming from delm.
                sbOldHeader.Append(string.Format("\"{0}\",", "Total amount of tax deducted/collected at source for the whole year (Total of field 36, 37, 65 & 81)"));
                sbOldHeader.Append("Shortfall in tax deduction (+)/Excess tax deduction(-) [373 - 389]");
                sbOldHeader.Append(delm);
                sbOldHeader.Append(string.Format("\"{0}\",", "Aggregate amount of deductions admissible under section 80C, 80CCC and 80CCD(1)"));
                sbOldHeader.Append("Remarks (For future use)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Remarks (For future use)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Taxable Amount on which tax is deducted by the current employer (335 + 336 + 337)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Reported Taxable Amount on which tax is deducted by previous employer(s)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Total Amount of tax deducted at source by the current employer for the whole year [aggregate of the amount in column 323 of Annexure I for all the four quarters in respect of each employee]");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Reported amount of Tax deducted at source by previous employer(s) (income in respect of which included in computing total taxable income in column 367)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Whether tax deducted at Higher rate due to non furnishing of PAN by deductee");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Whether aggregate rent payment exceeds rupees one lakh during previous year");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Count of PAN of the landlord");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("PAN of landlord 1");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Name of landlord 1");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("PAN of landlord 2");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Name of landlord 2");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("PAN of landlord 3");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Name of landlord 3");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("PAN of landlord 4");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Name of landlord 4");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Whether Interest paid  to the lender under the head 'Income from house property'.");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Count of PAN of the lender");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("In case of deduction of interest under the head income from house property - PAN of lender 1");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("In case of deduction of interest under the head income from house property - Name of lender 1");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("In case of deduction of interest under the head income from house property - PAN of lender 2");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("In case of deduction of interest under the head income from house property - Name of lender 2");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("In case of deduction of interest under the head income from house property - PAN of lender 3");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("In case of deduction of interest under the head income from house property - Name of lender 3");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("In case of deduction of interest under the head income from house property - PAN of lender 4");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("In case of deduction of interest under the head income from house property - Name of lender 4");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Whether contributions paid by the trustees of an approved superannuation fund");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Name of the superannuation fund");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Date from which the employee has contributed to the superannuation fund");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Date to which the employee has contributed to the superannuation fund");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("The amount of contribution repaid on account of principal and interest from superannuation fund");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("The average rate of deduction of tax during the preceding three years");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("The amount of tax deducted on repayment of superannuation fund");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Gross total income including contribution repaid on account of principal and interest from superannuation fund");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("(a) Gross Salary as per provisions contained in sec.17(1)");
                sbOldHeader.Append(delm);
                // Both perquisite labels contain commas, so each one is quoted and carries its own
                // separator.
                sbOldHeader.Append(string.Format("\"{0}\",", "(b) Value of perquisites [section 17(2)](as per FormNo.12BA, wherever applicable)"));
                sbOldHeader.Append(string.Format("\"{0}\",", "(c) Profits in lieu of salary [section 17(3)](as per Form No.12BA, wherever applicable)"));
                sbOldHeader.Append("Travel concession or assistance [section 10(5)]");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Death-cum-retirement gratuity [section 10(10)]");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Commuted value of pension [section 10(10A)]");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Cash equivalent of leave salary encashment [section 10(10AA)]");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("House rent allowance [section 10(13A)]");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Amount of any other exemption under section 10");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Total amount of exemption claimed under section 10 (340+341+342+343+345+346A+346B)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Income under the head other sources offered for TDS [section 192 (2B)]");
                sbOldHeader.Append(delm);
                sbOldHeader.Append(string.Format("\"{0}\",", "Rebate under section 87A, if applicable"));
                // The label for the regime column depends on the form's start year, matching the
                // yes/no inversion applied to each row's value further down.
                if (objForm24Q.FromYear >= 2023)
                {
                    sbOldHeader.Append("Whether opting out from taxation u/s 115BAC(1A)");
                    sbOldHeader.Append(delm);
                }
                else
                {
                    sbOldHeader.Append("Whether opting for taxation u/s 115BAC?");
                    sbOldHeader.Append(delm);
                }
                sbOldHeader.Append("Other special allowances under section 10(14)");
                sbOldHeader.Append(delm);
                // This label is quoted because it contains a comma, and its separator is part of
                // the formatted text.
                sbOldHeader.Append(string.Format("\"{0}\",", "Amount reported as per section 192(2B), of other tax deducted at source or tax collected at source, other than (388)"));
                sbOldHeader.Append("Filler 10  (Not applicable)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Filler 11  (Not applicable)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Filler 12  (Not applicable)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Filler 13  (Not applicable)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Filler 14  (Not applicable)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Filler 15  (Not applicable)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("Record Hash (Not applicable)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("16(ia)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("16(ii)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("16(iii)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("80CCG");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("OTHERS");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("80C");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("80CCC");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("80CCD(1)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("80CCD(1B)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("80CCD(2)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("80D");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("80E");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("80G");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("80TTA");
                sbOldHeader.Append(delm);
                // Ends the title row. The row that follows repeats the column layout with a
                // reference number or an empty cell under each title.
                sbOldHeader.AppendLine("");
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("330");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("331");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("332A");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("333");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("334");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("334");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("351");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("352");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("355");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("379");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("367");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("368");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("370");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("371");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("372");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("373");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("389");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("377");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("338");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("339");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("374");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("388");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("345");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("345");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("345");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("345");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("345");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("345");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("345");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("345");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("345");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("353");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("353");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("353");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("353");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("353");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("353");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("353");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("353");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("353");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("353");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("353");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("335");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("336");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("337");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("340");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("341");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("342");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("343");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("344");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("346B");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("347");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("354");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("369");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("332B");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("(346A)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("(388A)");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                sbOldHeader.Append("");
                sbOldHeader.Append(delm);
                // i is the serial number within the batch. It is also compared with the list count
                // at the end of each row, so that no line break is written after the last row.
                int i = 0;
                // Both header rows are copied into the output before any data rows.
                sbHeader.Append(sbOldHeader.ToString());
                if (objForm16List != null)
                {
                    // Ends the reference-number row so that the first data row starts on its own
                    // line.
                    sbHeader.AppendLine("");
                    foreach (Form16 obj in objForm16List)
                    {
                        // sb and sp hold how many rent and lender expense records were returned
                        // for the employee. cnt1 and cnt2 cap how many of them are kept, and cnt2
                        // is later reused for two column counts.
                        int sb = 0;
                        int sp = 0;
                        int cnt1 = 0;
                        int cnt2 = 0;
                        // These totals are reset for each employee. c88 sums the kept rent amounts
                        // and g88 the kept lender interest. e88 and e88a hold the previous
                        // employer's salary and tax, cn88, cdn88 and d89 come from the
                        // superannuation record, and g89 keeps the gross total income.
                        Double b88 = 0;
                        Double b88a = 0;
                        Double c88 = 0;
                        Double cn88 = 0;
                        Double cdn88 = 0;
                        Double e88 = 0;
                        Double e88a = 0;
                        Double d89 = 0;
                        Double g89 = 0;
                        Double g88 = 0;
                        // A88 starts as an empty list while the other three start as null. They
                        // are created only when the matching expense query returns a list.
                        List<string> A88 = new List<string>();
                        List<string> B88 = null;
                        List<string> C88 = null;
                        List<string> D88 = null;
                        bool blnIsSeniorCitizen = objTaxManager.IsSeniorCitizen(SylaTec.CommonFunctions.MonthYear(obj.FromDate), obj.objEmployee.do_birth);
                        bool blnIsSuperSeniorCitizen = objTaxManager.IsSuperSeniorCitizen(SylaTec.CommonFunctions.MonthYear(obj.FromDate), obj.objEmployee.do_birth);
                        string FY10D = string.Empty;
                        // FY10D is "Y" when the employee's regime flag for that year is nonzero
                        // and "N" when it is zero. It stays empty before 2020 and after 2026. Many
                        // columns below are blanked or zeroed when it is "Y", and most Chapter
                        // VI-A columns are filled only when it is not "Y".
                        if (obj.ForYear >= 2020)
                        {
                            if (obj.ForYear == 2020)
                                FY10D = obj.objEmployee.Taxregime_2021 == 0 ? "N" : "Y";
                            else if (obj.ForYear == 2021)
                                FY10D = obj.objEmployee.Taxregime_2122 == 0 ? "N" : "Y";
                            else if (obj.ForYear == 2022)
                                FY10D = obj.objEmployee.Taxregime_2223 == 0 ? "N" : "Y";
                            else if (obj.ForYear == 2023)
                                FY10D = obj.objEmployee.Taxregime_2324 == 0 ? "N" : "Y";
                            else if (obj.ForYear == 2024)
                                FY10D = obj.objEmployee.Taxregime_2425 == 0 ? "N" : "Y";
                            else if (obj.ForYear == 2025)
                                FY10D = obj.objEmployee.Taxregime_2526 == 0 ? "N" : "Y";
                            else if (obj.ForYear == 2026)
                                FY10D = obj.objEmployee.Taxregime_2627 == 0 ? "N" : "Y";
                        }

                        // Both counters advance once per Form 16 record, before any column is
                        // written, so numbering stays continuous even for rows whose blocks come
                        // out empty.
                        Sr = Sr + 1;
                        i = i + 1;
                        // Reads this employee's expense entries of kinds "P" and "R" for 1 April
                        // FromYear to 31 March ToYear. These feed the landlord columns and the
                        // rent total that decides whether those columns are filled.
                        List<Expenses> my88 = objExpensesDB.GetList(obj.objEmployee.emp_code, new DateTime(objForm24Q.FromYear, 4, 1), new DateTime(objForm24Q.ToYear, 3, 31), "P", "R");
                        // Convert.ToInt32 of a null count gives 0, so sb is 0 when the query
                        // returns no list. sb counts every returned entry, not only the ones kept
                        // below.
                        sb = Convert.ToInt32(my88?.ToList().Count);
                        if (my88 != null)
                        {
                            cnt1 = 0;
                            B88 = new List<string>();
                            C88 = new List<string>();
                            foreach (Expenses item in my88)
                            {
                                // The check cnt1 <= 3 keeps at most four entries, one for each
                                // landlord slot in the row. c88 therefore sums only the kept
                                // entries. For example, with six entries only the first four
                                // amounts are added.
                                if (cnt1 <= 3)
                                {
                                    // Without the "generate without PAN" option, every entry up to
                                    // the cap is kept. With the option set, entries whose landlord
                                    // PAN is blank are skipped and do not use up any of the four
                                    // slots.
                                    if (!objForm24Q.chkGenfileWithoutPan)
                                    {
                                        B88.Add(item.HOwnerName);
                                        C88.Add(item.HOwnerPan);
                                        c88 = c88 + item.amt;
                                        cnt1++;
                                    }
                                    else
                                    {
                                        if (item.HOwnerPan.Trim() != string.Empty)
                                        {
                                            B88.Add(item.HOwnerName);
                                            C88.Add(item.HOwnerPan);
                                            c88 = c88 + item.amt;
                                            cnt1++;
                                        }
                                    }
                                }
                            }
                        }

                        // Reads the employee's "H"/"L" expense entries for the same span; these
                        // feed the lender columns. The first four are kept, and g88 sums their
                        // amounts.
                        List<Expenses> pq = objExpensesDB.GetList(obj.objEmployee.emp_code, new DateTime(objForm24Q.FromYear, 4, 1), new DateTime(objForm24Q.ToYear, 3, 31), "H", "L");
                        sp = Convert.ToInt32(pq?.ToList().Count);
                        if (pq != null)
                        {
                            cnt2 = 0;
                            D88 = new List<string>();
                            A88 = new List<string>();
                            foreach (Expenses item in pq)
                            {
                                if (cnt2 <= 3)
                                {
                                    D88.Add(item.HOwnerName);
                                    A88.Add(item.HOwnerPan);
                                    g88 = g88 + item.amt;
                                    cnt2++;
                                }
                            }
                        }

                        // Matches the previous-job record by employee code and exact from/to
                        // financial year. The first match is used and the rest are ignored.
                        PreviousJobSalary objPreviousJob = objPrevJob?.Where(x => x.emp_code == obj.objEmployee.emp_code && x.FromFy == objForm24Q.FromYear && x.ToFy == objForm24Q.ToYear).FirstOrDefault();
                        if (objPreviousJob != null)
                        {
                            b88a = objPreviousJob.ProfTax;
                            b88 = objPreviousJob.TotalPF;
                        }
                        // The previous employer's salary and tax come from the Form 16 record
                        // itself. They feed the total salary, salary-head income and tax-deducted
                        // columns unless the "PrevJob" setup is 1.
                        e88 = obj.PrevSal;
                        e88a = obj.PrevTds;
                        if (isNilTax == 1)
                        {
                            e88 = 0;
                            e88a = 0;
                        }
                        // The superannuation years are stored in a form that needs conversion to
                        // int before they are compared with the form's years. cn88 is the repaid
                        // amount, d89 the tax deducted on it, and cdn88 decides whether d89 is
                        // added to the total tax deducted.
                        SuperAnnuation objSuperAnnuation = objSuper?.Where(x => x.emp_code == obj.objEmployee.emp_code && Convert.ToInt32(x.FromYear) == objForm24Q.FromYear && Convert.ToInt32(x.ToYear) == objForm24Q.ToYear).FirstOrDefault();
                        if (objSuperAnnuation != null)
                        {
                            cn88 = objSuperAnnuation.Amt;
                            cdn88 = objSuperAnnuation.IncludeTds;
                            d89 = objSuperAnnuation.TdsDeduct;
                        }
                        // Fixed lead fields of every data row: line number, record type "SD",
                        // batch "1", employee serial and mode "A".
                        sbHeader.Append(Sr);
                        sbHeader.Append(delm);
                        sbHeader.Append("SD");
                        sbHeader.Append(delm);
                        sbHeader.Append("1");
                        sbHeader.Append(delm);
                        sbHeader.Append(i);
                        sbHeader.Append(delm);
                        sbHeader.Append("A");
                        sbHeader.Append(delm);

                        // The employee's own code fills the Filler7 column only for a
                        // fourth-quarter file with the show-code option on. Otherwise the column
                        // is left empty but still delimited.
                        if (objForm24Q.chkShowEmpCode && objForm24Q.quarter == 4)
                        {
                            sbHeader.Append(obj.objEmployee.emp_t_code);
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append(delm);
                        }

                        // The PAN is trimmed and cut to at most 10 characters; for example, a
                        // 12-character value keeps its first 10. A null or empty PAN is written as
                        // "PANNOTAVBL", which the higher-rate flag further down also checks.
                        if (!string.IsNullOrEmpty(obj.objEmployee.Pan_no_new))
                        {
                            sbHeader.Append(obj.objEmployee.Pan_no_new.Trim().Substring(0, obj.objEmployee.Pan_no_new.Trim().Length <= 10 ? obj.objEmployee.Pan_no_new.Trim().Length : 10));
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("PANNOTAVBL");
                            sbHeader.Append(delm);
                        }

                        // Empty column for the PAN reference number.
                        sbHeader.Append(delm);
                        // The name is trimmed and cut to at most 75 characters.
                        sbHeader.Append(obj.objEmployee.emp_name.Trim().Substring(0, obj.objEmployee.emp_name.Trim().Length <= 75 ? obj.objEmployee.emp_name.Trim().Length : 75));
                        sbHeader.Append(delm);

                        // TaxDate is the first day of March of ToYear, so TaxDate.AddMonths(1) is
                        // 1 April of ToYear. Example: ToYear 2024 builds "202403", and the cut-off
                        // is 1 April 2024.
                        DateTime TaxDate = SylaTec.CommonFunctions.GetStartDateOfMonth(Convert.ToInt32(string.Format("{0}03", objForm24Q.ToYear)));
                        // Category order matters: "O" is chosen if the 80th birthday falls before
                        // the cut-off, then "S" for the 60th (65th when FromYear is before 2011),
                        // then "W" for female, else "G". Example: born 15 Jan 1964, cut-off 1 Apr
                        // 2024, 60th birthday before it, so "S".
                        if (obj.objEmployee.do_birth.Value.AddYears(80) < TaxDate.AddMonths(1))
                        {
                            sbHeader.Append("O");
                            sbHeader.Append(delm);
                        }
                        else if (obj.objEmployee.do_birth.Value.AddYears(objForm24Q.FromYear >= 2011 ? 60 : 65) < TaxDate.AddMonths(1))
                        {
                            sbHeader.Append("S");
                            sbHeader.Append(delm);
                        }
                        else if (obj.objEmployee.sex == "F")
                        {
                            sbHeader.Append("W");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("G");
                            sbHeader.Append(delm);
                        }

                        // Employees who joined on or before 1 April of FromYear get that date as
                        // the start, for example "01042023". Later joiners get their joining date
                        // as ddMMyyyy, so 5 Aug 2023 becomes "05082023".
                        if (obj.objEmployee.do_join <= SylaTec.CommonFunctions.GetStartDateOfMonth(Convert.ToInt32(string.Format("{0}04", objForm24Q.FromYear))))
                        {
                            sbHeader.Append(string.Format("0104{0}", objForm24Q.FromYear));
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append(string.Format("{0:00}", obj.objEmployee.do_join.Value.Day) + string.Format("{0:00}", obj.objEmployee.do_join.Value.Month) + string.Format("{0:00}", obj.objEmployee.do_join.Value.Year));
                            sbHeader.Append(delm);
                        }

                        // The period end defaults to 31 March of ToYear. Convert.ToInt32 of a
                        // missing "Form16Date" value gives 0, which selects the left date. A value
                        // of 1 selects the resignation date. Either date replaces the end only
                        // when it is earlier.
                        DateTime toDate = SylaTec.CommonFunctions.GetLastDateOfMonth(3, objForm24Q.ToYear);
                        int Formdte = Convert.ToInt32(lstSetups?.Where(x => x.SetupType == "Form16Date")?.FirstOrDefault()?.SetupValue);
                        if (Formdte == 1)
                        {
                            if (obj.objEmployee.do_resign != null && obj.objEmployee.do_resign < toDate)
                            {
                                toDate = Convert.ToDateTime(obj.objEmployee.do_resign);
                            }
                        }
                        else
                        {
                            if (obj.objEmployee.do_left != null && obj.objEmployee.do_left < toDate)
                            {
                                toDate = Convert.ToDateTime(obj.objEmployee.do_left);
                            }
                        }

                        sbHeader.Append(string.Format("{0:00}", toDate.Day) + string.Format("{0:00}", toDate.Month) + string.Format("{0:00}", toDate.Year));
                        sbHeader.Append(delm);
                        // Total salary adds the previous employer's salary to the current gross.
                        // e88 is already 0 when the "PrevJob" setup is 1.
                        sbHeader.Append(string.Format("{0:0.00}", (obj.gross_sal + e88)) ?? "");
                        sbHeader.Append(delm);
                        // This extra delimiter leaves Filler8 empty.
                        sbHeader.Append(delm);
                        // Counts the section 16 items that are positive, giving 0 to 3. Example:
                        // standard deduction 50000, Ea 0 and Pt 2500 give 2.
                        cnt2 = 0;
                        if (obj.std_ded > 0)
                            cnt2 = cnt2 + 1;
                        if (obj.Ea > 0)
                            cnt2 = cnt2 + 1;
                        if (obj.Pt > 0)
                            cnt2 = cnt2 + 1;
                        sbHeader.Append(cnt2);
                        sbHeader.Append(delm);
                        sbHeader.Append(string.Format("{0:0.00}", obj.bal2) ?? "");
                        sbHeader.Append(delm);

                        double H88 = 0;
                        // Salary-head income is bal1 plus the previous salary minus the section 16
                        // total. Example: 800000 + 200000 − 52500 = 947500.
                        H88 = obj.bal1 + e88 - obj.bal2;
                        sbHeader.Append(string.Format("{0:0.00}", H88) ?? "");
                        sbHeader.Append(delm);

                        // Other-head income is written as the negated Loss, so a loss of 200000
                        // appears as "-200000.00". Employees whose regime flag gives "Y" get 0.00.
                        sbHeader.Append(string.Format("{0:0.00}", FY10D == "Y" ? 0 : -obj.Loss) ?? "");
                        sbHeader.Append(delm);
                        sbHeader.Append(string.Format("{0:0.00}", obj.bal4) ?? "");
                        sbHeader.Append(delm);
                        // Gross total income is kept in g89. It later caps the 80C aggregate and
                        // the 80C column, and it is added to the superannuation repayment.
                        g89 = obj.bal4;
                        // Empty column for "Last Gross Total Income".
                        sbHeader.Append(delm);
                        // Each of the ten Chapter VI-A amounts counts when it is zero or more, and
                        // the combined total of amounts 11 to 17 adds one more, so the count can
                        // reach 11 even when every amount is 0. A regime flag of "Y" forces the
                        // count to 1.
                        cnt2 = 0;
                        if (obj.DedVI_Addamt1 >= 0)
                            cnt2 = cnt2 + 1;
                        if (obj.DedVI_Addamt2 >= 0)
                            cnt2 = cnt2 + 1;
                        if (obj.DedVI_Addamt3 >= 0)
                            cnt2 = cnt2 + 1;
                        if (obj.DedVI_Addamt4 >= 0)
                            cnt2 = cnt2 + 1;
                        if (obj.DedVI_Addamt5 >= 0)
                            cnt2 = cnt2 + 1;
                        if (obj.DedVI_Addamt6 >= 0)
                            cnt2 = cnt2 + 1;
                        if (obj.DedVI_Addamt7 >= 0)
                            cnt2 = cnt2 + 1;
                        if (obj.Dedvi_AddAmt8 >= 0)
                            cnt2 = cnt2 + 1;
                        if (obj.dedvi_addamt9 >= 0)
                            cnt2 = cnt2 + 1;
                        if (obj.dedvi_addamt10 >= 0)
                            cnt2 = cnt2 + 1;
                        if ((obj.dedvi_addamt11 + obj.dedvi_addamt12 + obj.dedvi_addamt13 + obj.dedvi_addamt14 + obj.dedvi_addamt15 + obj.dedvi_addamt16 + obj.dedvi_addamt17) >= 0)
                            cnt2 = cnt2 + 1;
                        if (FY10D == "Y")
                            cnt2 = 1;
                        sbHeader.Append(cnt2);
                        sbHeader.Append(delm);
                        sbHeader.Append(string.Format("{0:0.00}", obj.bal5) ?? "");
                        sbHeader.Append(delm);
                        sbHeader.Append(string.Format("{0:0.00}", obj.TotalIncome) ?? "");
                        sbHeader.Append(delm);
                        // With the "PrevJob" setup at 1, tax and payable come straight from the
                        // record. Total tax deducted is tds + e88a + (d89 only when cdn88 is 0) +
                        // reported TDS + TCS. Example: 50000 + 0 + 3000 + 0 + 2000 = 55000. The
                        // next column is payable minus that total, and a negative result means
                        // excess deduction.
                        if (isNilTax == 1)
                        {
                            sbHeader.Append(string.Format("{0:0.00}", obj.Tax) ?? "");
                            sbHeader.Append(delm);
                            sbHeader.Append(string.Format("{0:0.00}", obj.SurCharge) ?? "");
                            sbHeader.Append(delm);
                            sbHeader.Append(string.Format("{0:0.00}", obj.Cess) ?? "");
                            sbHeader.Append(delm);
                            sbHeader.Append(string.Format("{0:0.00}", obj.sec89) ?? "");
                            sbHeader.Append(delm);
                            sbHeader.Append(string.Format("{0:0.00}", obj.tax_payable) ?? "");
                            sbHeader.Append(delm);
                            sbHeader.Append(string.Format("{0:0.00}", (obj.tds + e88a + (cdn88 == 0 ? d89 : 0) + (obj.TdsReported + obj.TaxCollectedAtSourceTCS))) ?? "");
                            sbHeader.Append(delm);
                            sbHeader.Append(string.Format("{0:0.00}", (obj.tax_payable - (obj.tds + e88a + (cdn88 == 0 ? d89 : 0) + (obj.TdsReported + obj.TaxCollectedAtSourceTCS)))) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            // Otherwise net payable is computed as TaxWithPrev − D88 +
                            // SurchargeWithPrev + CessWithPrev − sec89, where D88 is also written
                            // to the 87A rebate column further on. Example: 120000 − 0 + 0 + 4800
                            // − 0 = 124800. The shortfall subtracts the same total tax deducted
                            // used in the other branch.
                            sbHeader.Append(string.Format("{0:0.00}", obj.TaxWithPrev) ?? "");
                            sbHeader.Append(delm);
                            sbHeader.Append(string.Format("{0:0.00}", obj.SurchargeWithPrev) ?? "");
                            sbHeader.Append(delm);
                            sbHeader.Append(string.Format("{0:0.00}", obj.CessWithPrev) ?? "");
                            sbHeader.Append(delm);
                            sbHeader.Append(string.Format("{0:0.00}", obj.sec89) ?? "");
                            sbHeader.Append(delm);
                            sbHeader.Append(string.Format("{0:0.00}", (obj.TaxWithPrev - obj.D88 + obj.SurchargeWithPrev + obj.CessWithPrev - obj.sec89)) ?? "");
                            sbHeader.Append(delm);
                            sbHeader.Append(string.Format("{0:0.00}", (obj.tds + e88a + (cdn88 == 0 ? d89 : 0) + (obj.TdsReported + obj.TaxCollectedAtSourceTCS))) ?? "");
                            sbHeader.Append(delm);
                            sbHeader.Append(string.Format("{0:0.00}", (obj.TaxWithPrev - obj.D88 + obj.SurchargeWithPrev + obj.CessWithPrev - obj.sec89 - (obj.tds + e88a + (cdn88 == 0 ? d89 : 0) + (obj.TdsReported + obj.TaxCollectedAtSourceTCS)))) ?? "");
                            sbHeader.Append(delm);
                        }

                        // The 80C/80CCC/80CCD(1) aggregate is the smaller of g89 and the sum of
                        // the first three Chapter VI-A amounts. Example: g89 120000 and sum 180000
                        // give 120000.
                        if (g89 < (obj.DedVI_Addamt1 + obj.DedVI_Addamt2 + obj.DedVI_Addamt3))
                        {
                            sbHeader.Append(string.Format("{0:0.00}", g89) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append(string.Format("{0:0.00}", (obj.DedVI_Addamt1 + obj.DedVI_Addamt2 + obj.DedVI_Addamt3)) ?? "");
                            sbHeader.Append(delm);
                        }

                        // Two empty Remarks columns.
                        sbHeader.Append(delm);
                        sbHeader.Append(delm);
                        // Current-employer taxable amount, previous-employer taxable amount,
                        // current-employer tax and previous-employer tax follow in that order. The
                        // previous-employer pair is 0 when the "PrevJob" setup is 1.
                        sbHeader.Append(string.Format("{0:0.00}", obj.gross_sal) ?? "");
                        sbHeader.Append(delm);
                        sbHeader.Append(string.Format("{0:0.00}", e88) ?? "");
                        sbHeader.Append(delm);
                        sbHeader.Append(string.Format("{0:0.00}", obj.tds) ?? "");
                        sbHeader.Append(delm);
                        sbHeader.Append(string.Format("{0:0.00}", e88a) ?? "");
                        sbHeader.Append(delm);
                        // "Y" when the PAN is null, blank or the "PANNOTAVBL" placeholder;
                        // otherwise "N".
                        sbHeader.Append((string.IsNullOrEmpty(obj.objEmployee.Pan_no_new) || obj.objEmployee.Pan_no_new.Trim() == string.Empty || obj.objEmployee.Pan_no_new.Trim() == "PANNOTAVBL") ? "Y" : "N");
                        sbHeader.Append(delm);
                        // Landlord details are filled only when the kept rent total exceeds
                        // 100000. In every branch the block is ten fields: the flag, the count and
                        // four PAN/name pairs. The "N" branches write "0" and eight empty fields
                        // so that later columns stay aligned.
                        if (c88 > 100000)
                        {
                            // Even above the threshold the block stays "N" when no rent entries
                            // were returned or the without-PAN option is on. In the "Y" branch the
                            // count written is sb, all returned entries, while at most four pairs
                            // follow.
                            if (sb == 0 || objForm24Q.chkGenfileWithoutPan)
                            {
                                sbHeader.Append("N").Append(delm);
                                sbHeader.Append("0").Append(delm);
                                sbHeader.Append(delm);
                                sbHeader.Append(delm);
                                sbHeader.Append(delm);
                                sbHeader.Append(delm);
                                sbHeader.Append(delm);
                                sbHeader.Append(delm);
                                sbHeader.Append(delm);
                                sbHeader.Append(delm);
                            }
                            else
                            {
                                sbHeader.Append("Y").Append(delm);
                                sbHeader.Append(sb);
                                sbHeader.Append(delm);
                                sbHeader.Append(C88.Count > 0 ? C88[0] : "");
                                sbHeader.Append(delm);
                                sbHeader.Append(B88.Count > 0 ? B88[0] : "");
                                sbHeader.Append(delm);
                                sbHeader.Append(C88.Count > 1 ? C88[1] : "");
                                sbHeader.Append(delm);
                                sbHeader.Append(B88.Count > 1 ? B88[1] : "");
                                sbHeader.Append(delm);
                                sbHeader.Append(C88.Count > 2 ? C88[2] : "");
                                sbHeader.Append(delm);
                                sbHeader.Append(B88.Count > 2 ? B88[2] : "");
                                sbHeader.Append(delm);
                                sbHeader.Append(C88.Count > 3 ? C88[3] : "");
                                sbHeader.Append(delm);
                                sbHeader.Append(B88.Count > 3 ? B88[3] : "");
                                sbHeader.Append(delm);
                            }
                        }
                        else
                        {
                            sbHeader.Append("N").Append(delm);
                            sbHeader.Append("0").Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                        }

                        // Lender details need only a positive interest total, with no threshold.
                        // A88 holds PANs and D88 names, written as four pairs, and missing slots
                        // are left empty.
                        if (g88 > 0)
                        {
                            sbHeader.Append("Y").Append(delm);
                            sbHeader.Append(sp);
                            sbHeader.Append(delm);
                            sbHeader.Append(A88.Count > 0 ? A88[0] : "");
                            sbHeader.Append(delm);
                            sbHeader.Append(D88.Count > 0 ? D88[0] : "");
                            sbHeader.Append(delm);
                            sbHeader.Append(A88.Count > 1 ? A88[1] : "");
                            sbHeader.Append(delm);
                            sbHeader.Append(D88.Count > 1 ? D88[1] : "");
                            sbHeader.Append(delm);
                            sbHeader.Append(A88.Count > 2 ? A88[2] : "");
                            sbHeader.Append(delm);
                            sbHeader.Append(D88.Count > 2 ? D88[2] : "");
                            sbHeader.Append(delm);
                            sbHeader.Append(A88.Count > 3 ? A88[3] : "");
                            sbHeader.Append(delm);
                            sbHeader.Append(D88.Count > 3 ? D88[3] : "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("N").Append(delm);
                            sbHeader.Append("0").Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                        }

                        // The superannuation block is eight fields in both branches. Dates are
                        // written as ddMMyyyy. The average rate goes through VB Val, which reads
                        // the leading numeric part of the value, and is shown to four decimals.
                        // The last field adds the repayment to g89.
                        if (cn88 > 0)
                        {
                            sbHeader.Append("Y");
                            sbHeader.Append(delm);
                            sbHeader.Append(objSuperAnnuation?.FundName);
                            sbHeader.Append(delm);
                            sbHeader.Append(Convert.ToDateTime(objSuperAnnuation?.StartDate).ToString("ddMMyyyy"));
                            sbHeader.Append(delm);
                            sbHeader.Append(Convert.ToDateTime(objSuperAnnuation?.EndDate).ToString("ddMMyyyy"));
                            sbHeader.Append(delm);
                            sbHeader.Append(string.Format("{0:0.00}", cn88) ?? "");
                            sbHeader.Append(delm);
                            sbHeader.Append(string.Format("{0:0.0000}", Microsoft.VisualBasic.Conversion.Val(objSuperAnnuation?.AvgRate)) ?? "");
                            sbHeader.Append(delm);
                            sbHeader.Append(string.Format("{0:0.00}", d89) ?? "");
                            sbHeader.Append(delm);
                            sbHeader.Append(string.Format("{0:0.00}", (g89 + cn88)) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("N");
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                            sbHeader.Append(delm);
                        }

                        // Gross salary, perquisites and profits in lieu of salary.
                        sbHeader.Append(string.Format("{0:0.00}", obj.GrossEarning) ?? "");
                        sbHeader.Append(delm);
                        sbHeader.Append(string.Format("{0:0.00}", obj.Perks) ?? "");
                        sbHeader.Append(delm);
                        sbHeader.Append(string.Format("{0:0.00}", obj.ProfitInLieu) ?? "");
                        sbHeader.Append(delm);
                        // The travel concession and HRA exemptions are blanked for employees whose
                        // regime flag gives "Y". Gratuity, pension and leave encashment exemptions
                        // are written regardless of the flag.
                        sbHeader.Append(FY10D == "Y" ? "" : string.Format("{0:0.00}", obj.LTA_Exem) ?? "");
                        sbHeader.Append(delm);
                        sbHeader.Append(string.Format("{0:0.00}", obj.Gratuity_Exem) ?? "");
                        sbHeader.Append(delm);
                        sbHeader.Append(string.Format("{0:0.00}", obj.Pension_Exem) ?? "");
                        sbHeader.Append(delm);
                        sbHeader.Append(string.Format("{0:0.00}", obj.LeaveEnch_Exem) ?? "");
                        sbHeader.Append(delm);
                        sbHeader.Append(FY10D == "Y" ? "" : string.Format("{0:0.00}", obj.HRA_Exem) ?? "");
                        sbHeader.Append(delm);
                        sbHeader.Append(string.Format("{0:0.00}", obj.sec10_OtherExem) ?? "");
                        sbHeader.Append(delm);
                        // The exemption total leaves out LTA and HRA under "Y". Example: LTA
                        // 20000, HRA 60000, leave 10000, other 5000 give 95000 under "N" and 15000
                        // under "Y".
                        sbHeader.Append(string.Format("{0:0.00}", (((FY10D == "Y" ? 0 : obj.LTA_Exem + obj.HRA_Exem) + obj.Gratuity_Exem + obj.Pension_Exem) + obj.LeaveEnch_Exem + obj.sec10_OtherExem)) ?? "");
                        sbHeader.Append(delm);
                        sbHeader.Append(string.Format("{0:0.00}", obj.IncomeReported) ?? "");
                        sbHeader.Append(delm);
                        // The value written under the 87A rebate title is the same D88 that the
                        // non-"PrevJob" branch subtracts from tax when it computes net payable.
                        sbHeader.Append(string.Format("{0:0.00}", obj.D88) ?? "");
                        sbHeader.Append(delm);

                        // Up to the 2022 year the flag is written as is, answering the "opting
                        // for" question. From 2023 it is inverted because the column asks about
                        // opting out: "Y" becomes "N". An empty flag leaves the column empty.
                        if (!string.IsNullOrEmpty(FY10D))
                        {
                            if (obj.ForYear <= 2022)
                            {
                                sbHeader.Append(FY10D);
                                sbHeader.Append(delm);
                            }
                            else if (obj.ForYear >= 2023)
                            {
                                sbHeader.Append(FY10D == "Y" ? "N" : "Y");
                                sbHeader.Append(delm);
                            }
                        }
                        else
                        {
                            sbHeader.Append(delm);
                        }
                        // The section 10(14) column is "0.00" from FromYear 2023 and empty before
                        // it. It uses the form's start year, not the record's ForYear.
                        if (objForm24Q.FromYear >= 2023)
                        {
                            sbHeader.Append(string.Format("{0:0.00}", 0));
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("");
                            sbHeader.Append(delm);
                        }
                        // Other TDS/TCS under section 192(2B) is reported TDS plus TCS.
                        sbHeader.Append(string.Format("{0:0.00}", (obj.TdsReported + obj.TaxCollectedAtSourceTCS)));
                        sbHeader.Append(delm);
                        // Seven empty fields cover Filler 10 to 15 and Record Hash.
                        sbHeader.Append("");
                        sbHeader.Append(delm);
                        sbHeader.Append("");
                        sbHeader.Append(delm);
                        sbHeader.Append("");
                        sbHeader.Append(delm);
                        sbHeader.Append("");
                        sbHeader.Append(delm);
                        sbHeader.Append("");
                        sbHeader.Append(delm);
                        sbHeader.Append("");
                        sbHeader.Append(delm);
                        sbHeader.Append("");
                        sbHeader.Append(delm);

                        // Section 16 columns are left empty when the amount is not positive. Ea
                        // and Pt are also blanked under "Y", while the standard deduction is
                        // written regardless of the regime flag.
                        if (obj.std_ded > 0)
                        {
                            sbHeader.Append(string.Format("{0:0.00}", obj.std_ded) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("");
                            sbHeader.Append(delm);
                        }

                        if (obj.Ea > 0)
                        {
                            sbHeader.Append(FY10D == "Y" ? "" : string.Format("{0:0.00}", obj.Ea) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("");
                            sbHeader.Append(delm);
                        }

                        if (obj.Pt > 0)
                        {
                            sbHeader.Append(FY10D == "Y" ? "" : string.Format("{0:0.00}", obj.Pt) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("");
                            sbHeader.Append(delm);
                        }

                        // The 80CCG column takes the tenth Chapter VI-A amount; a negative value
                        // or "Y" leaves it empty.
                        if (obj.dedvi_addamt10 >= 0 && FY10D != "Y")
                        {
                            sbHeader.Append(string.Format("{0:0.00}", obj.dedvi_addamt10) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("");
                            sbHeader.Append(delm);
                        }

                        // The OTHERS column starts with the total of amounts 11 to 17.
                        double GG = (obj.dedvi_addamt11 + obj.dedvi_addamt12 + obj.dedvi_addamt13 + obj.dedvi_addamt14 + obj.dedvi_addamt15 + obj.dedvi_addamt16 + obj.dedvi_addamt17);

                        // An 80TTB amount in slot 9 is moved into OTHERS and then zeroed on the
                        // record, so the 80TTA column written last shows 0.00 for it. The Chapter
                        // VI-A count above ran before this change and still counted slot 9.
                        if (obj.dedvi_aname9 == "Ded.U/S 80TTB" && obj.dedvi_addamt9 >=0)
                        {
                            GG += obj.dedvi_addamt9;
                            obj.dedvi_addamt9 = 0;
                        }

                        // For 80GGC in slot 8 the gross field Agramt8 is added, not AddAmt8, and
                        // only when it is positive.
                        if (obj.Dedvi_Aname8 == "Ded.U/S 80GGC" && obj.Dedvi_Agramt8>0) {
                            GG += obj.Dedvi_Agramt8;
                        }
                        if (GG >= 0 && FY10D != "Y")
                        {
                            sbHeader.Append(string.Format("{0:0.00}", GG) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("");
                            sbHeader.Append(delm);
                        }

                        // The 80C column is capped at gross total income. Example: g89 100000 and
                        // DedVI_Addamt1 150000 give 100000.
                        bool bbbb = g89 < obj.DedVI_Addamt1;

                        if (obj.DedVI_Addamt1 >= 0 && FY10D != "Y")
                        {
                            sbHeader.Append(string.Format("{0:0.00}", bbbb ? (g89) : obj.DedVI_Addamt1) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("");
                            sbHeader.Append(delm);
                        }

                        if (obj.DedVI_Addamt2 >= 0 && FY10D != "Y")
                        {
                            sbHeader.Append(string.Format("{0:0.00}", obj.DedVI_Addamt2) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("");
                            sbHeader.Append(delm);
                        }

                        if (obj.DedVI_Addamt3 >= 0 && FY10D != "Y")
                        {
                            sbHeader.Append(string.Format("{0:0.00}", obj.DedVI_Addamt3) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("");
                            sbHeader.Append(delm);
                        }

                        if (obj.DedVI_Addamt4 >= 0 && FY10D != "Y")
                        {
                            sbHeader.Append(string.Format("{0:0.00}", obj.DedVI_Addamt4) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("");
                            sbHeader.Append(delm);
                        }

                        // This column, the fifth Chapter VI-A amount under the 80CCD(2) title, is
                        // written regardless of the regime flag; the other Chapter VI-A columns
                        // are blanked under "Y".
                        if (obj.DedVI_Addamt5 >= 0)
                        {
                            sbHeader.Append(string.Format("{0:0.00}", obj.DedVI_Addamt5) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("");
                            sbHeader.Append(delm);
                        }

                        if (obj.DedVI_Addamt6 >= 0 && FY10D != "Y")
                        {
                            sbHeader.Append(string.Format("{0:0.00}", obj.DedVI_Addamt6) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("");
                            sbHeader.Append(delm);
                        }
                        if (obj.DedVI_Addamt7 >= 0 && FY10D != "Y")
                        {
                            sbHeader.Append(string.Format("{0:0.00}", obj.DedVI_Addamt7) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("");
                            sbHeader.Append(delm);
                        }

                        if (obj.Dedvi_AddAmt8 >= 0 && FY10D != "Y")
                        {
                            // The 80G column shows AddAmt8 only when slot 8 is labelled 80G and
                            // otherwise writes 0.00, so an 80GGC amount appears only under OTHERS.
                            sbHeader.Append(string.Format("{0:0.00}", obj.Dedvi_Aname8 == "Ded.U/S 80G" ? obj.Dedvi_AddAmt8 : 0) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("");
                            sbHeader.Append(delm);
                        }

                        if (obj.dedvi_addamt9 >= 0 && FY10D != "Y")
                        {
                            sbHeader.Append(string.Format("{0:0.00}", obj.dedvi_addamt9) ?? "");
                            sbHeader.Append(delm);
                        }
                        else
                        {
                            sbHeader.Append("");
                            sbHeader.Append(delm);
                        }
                        // A line break is added after every row except the last, so the file ends
                        // without a trailing newline.
                        if (i < objForm16List.Count) { sbHeader.AppendLine(""); }
                    }
                }

                // The output path is filePath followed directly by fileName, so filePath must
                // already end with a separator. The folder is created if missing and any earlier
                // file is deleted before writing.
                if (!System.IO.Directory.Exists(filePath))
                    System.IO.Directory.CreateDirectory(filePath);

                if (System.IO.File.Exists(filePath + fileName))
                    System.IO.File.Delete(filePath + fileName);

                // The file is written only after all rows are built. An exception while building
                // rows therefore leaves any existing file untouched, while a failure after the
                // delete leaves no file. StreamWriter writes UTF-8 by default.
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(filePath + fileName))
                {
                    sw.Write(sbHeader.ToString());
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged with the type named by MYNAMESPACE. The caller receives
                // only false.
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Generate24Q Annexure report.", ex, type, ExceptionHandler.ExceptionType.CommunicationError);
                return false;
            }
        }
    }
    #endregion
}
