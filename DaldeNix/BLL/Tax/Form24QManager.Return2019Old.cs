/*
 * Builds a quarterly Form 24Q return text file for one company and quarter, plus an optional log
 * of missing details, and reports the outcome through the boolean result, ErrMsg and WarnMsg.
 * Generate24Q_2019_Old first loads the company, signatory, the quarter's challans with their
 * per-employee deductee rows, the year's Form16 salary rows, setup values, previous-job salary and
 * superannuation data. It then appends records to one StringBuilder in a fixed order: file header
 * FH, batch header BH, each challan CD followed by its DD rows (or a single nil challan), and in
 * quarter 4 one SD row per Form16 row followed by its S16 and C6A rows. A running lineNo numbers
 * every record across all sections, while separate counters tie child rows to their parent record.
 * Fields are joined with a caret, or with commas when the extension is csv, and in that case a
 * title row precedes each record group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace DaldeNix.BLL.Tax
{
    public partial class Form24QManager
    {
        /// <summary>
        /// Writes the return to filePath + fileName and any warnings to filePath +
        /// ErrorLogfileName; the paths are joined by plain concatenation, so filePath must already
        /// end with a directory separator. Returns false with ErrMsg set when deductor type "A"
        /// lacks a PAO or DDO code, and returns false without touching ErrMsg when any exception is
        /// caught. Otherwise returns true, and sets WarnMsg only when at least one missing-data
        /// message was logged.
        /// </summary>
        public bool Generate24Q_2019_Old(DraroTro.BO.Tax.Form24Q objForm24Q, string filePath, string fileName, string ErrorLogfileName, ref string ErrMsg, ref string WarnMsg)
        {
            try
            {
                // Single running record counter shared by every record type (FH, BH, CD, DD, SD,
                // S16, C6A), so the first column reads 1, 2, 3 and so on down the whole file. It
                // is incremented just before each record is written; csv title rows are not
                // counted.
                int lineNo = 0;
                // Fixed text written into the FH column titled "Name of Return Preparation
                // Utility".
                string keptby = "SpinePayroll";
                // Every later csv-only behaviour is chosen by testing sep == ",": title rows
                // before each record group and the comma scrubbing of company address fields.
                string sep = "^"; //recordseparator
                if (objForm24Q.Extension == "csv") {
                    sep = ",";
                }

                // Copied into locals because the BH government columns (state name, PAO, DDO,
                // ministry) are chosen by repeated comparisons against these values.
                string strDeductorType = objForm24Q.DeductorType;
                string strMinistryType = objForm24Q.MinistryType;
                string strMinistryOtherType = objForm24Q.MinistryOtherType;
                // The expenses data object is a class field rebuilt on each call; the salary loop
                // uses it per employee to read rent ("P","R") and housing-loan ("H","L") expense
                // rows for the financial year.
                objExpensesDB = new DAL.Tax.ExpensesDB(mCompanyCode, objSpineUserIdentity);

                // The filter carries only the company id and is passed to the Form16 list query
                // below.
                DraroTro.BO.StandardFilters fl = new DraroTro.BO.StandardFilters();
                fl.CompId = Convert.ToString(objForm24Q.CompId);

                // Joins the two years as digits: FromYear 2019 and ToYear 2020 give "20192020",
                // i.e. 20192020. This eight-digit value is what the challan query receives,
                // converted to double.
                int fyear = Convert.ToInt32(objForm24Q.FromYear.ToString() + objForm24Q.ToYear);
                // Short year key used for regime ordering, the BH financial-year column and the
                // 201213 comparisons: FromYear 2019 and ToYear 2020 give "2019" + "20" = 201920.
                int fyear7 = Convert.ToInt32(objForm24Q.FromYear.ToString() + objForm24Q.ToYear.ToString().Substring(2));

                DraroTro.BLL.CompanyManager ComapanyObj = new DraroTro.BLL.CompanyManager(objSpineUserIdentity);
                // The company master supplies TAN, PAN, name, address, contact details, PAO/DDO
                // codes and GSTN for the FH and BH records.
                DraroTro.BO.Company Comp = ComapanyObj.GetItem(objForm24Q.CompId);

                //if the extension is csv then convert all(,) characters to space in the address fields of company master.
                if (sep == "," && Comp != null)
                {
                    // A comma inside these five address fields would split one field into two in
                    // csv mode, so each is replaced by a space; the null-conditional leaves a null
                    // field null. City, name and email are not scrubbed here.
                    Comp.T_FlatNo = Comp.T_FlatNo?.Replace(",", " ");
                    Comp.T_Building = Comp.T_Building?.Replace(",", " ");
                    Comp.T_Address = Comp.T_Address?.Replace(",", " ");
                    Comp.T_Area = Comp.T_Area?.Replace(",", " ");
                    Comp.T_Road = Comp.T_Road?.Replace(",", " ");
                }

                SignatureManager SignObj = new SignatureManager(objSpineUserIdentity);
                // The signature record chosen by SignId supplies the branch, the responsible
                // person's name, designation, address, contact details and PAN for the BH record.
                DraroTro.BO.Tax.Signature Sign = SignObj.GetItem(objForm24Q.SignId);

                TDSChallanEntryManager TdschalObj = new TDSChallanEntryManager(objSpineUserIdentity);
                // Challans for the year, company and quarter. A null list sends the code down the
                // nil-challan path, and the list's size becomes the BH challan count.
                List<DraroTro.BO.Tax.Form16B> form16b = TdschalObj.GetList(Convert.ToDouble(fyear), objForm24Q.CompId, Convert.ToByte(objForm24Q.quarter));

                TaxProjectionManager objTaxProjObj = new TaxProjectionManager(objSpineUserIdentity);
                Form16Manager form16obj = new Form16Manager(objSpineUserIdentity);
                // Form16 rows for the whole financial year: from the start of April of FromYear to
                // the last day of March of ToYear, built from month keys by the common date
                // helpers.
                List<DraroTro.BO.Tax.Form16> form16 = form16obj.GetList(fl, SylaTec.CommonFunctions.GetStartDateOfMonth(SylaTec.CommonFunctions.MonthYear(objForm24Q.FromYear, 4)), SylaTec.CommonFunctions.GetLastDateOfMonth(SylaTec.CommonFunctions.MonthYear(objForm24Q.ToYear, 3)));

                // For the listed financial years, SD records are grouped by that year's regime
                // flag in ascending order; OrderBy is stable, so rows with the same flag keep
                // their loaded order. Any other year keeps the order the list was returned in, and
                // recordNo later follows whichever order results.
                if (fyear7 == 202021 && form16 != null) {
                    form16 = form16.OrderBy(x => x.objEmployee.Taxregime_2021).ToList();
                } else if (fyear7 == 202122 && form16 != null) {
                    form16 = form16.OrderBy(x => x.objEmployee.Taxregime_2122).ToList();
                } else if (fyear7 == 202223 && form16 != null) {
                    form16 = form16.OrderBy(x => x.objEmployee.Taxregime_2223).ToList();
                } else if (fyear7 == 202324 && form16 != null) {
                    form16 = form16.OrderBy(x => x.objEmployee.Taxregime_2324).ToList();
                } else if (fyear7 == 202425 && form16 != null) {
                    form16 = form16.OrderBy(x => x.objEmployee.Taxregime_2425).ToList();
                }  else if (fyear7 == 202526 && form16 != null) {
                    form16 = form16.OrderBy(x => x.objEmployee.Taxregime_2526).ToList();
                }  else if (fyear7 == 202627 && form16 != null) {
                    form16 = form16.OrderBy(x => x.objEmployee.Taxregime_2627).ToList();
                }

                SpinePayCommon.BLL.AppSetUpManager setupmang = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
                // Setup rows of the "Form16" group; the code reads IncPrevSalForm24Q, PrevJob and
                // Form16Date from them.
                List<SpinePayCommon.BO.AppSetUp> setup = setupmang.GetList("Form16");

                DraroTro.BLL.EmployeeInfo.PreviousJobSalaryManager prevsalMang = new DraroTro.BLL.EmployeeInfo.PreviousJobSalaryManager(objSpineUserIdentity);
                // Previous-job salary rows and superannuation rows are loaded whole once, then
                // filtered per employee by emp_code and year inside the salary loop.
                List<DraroTro.BO.EmployeeInfo.PreviousJobSalary> prevSal = prevsalMang.GetList();

                SuperAnnuationManager objSuperAnnuationObj = new SuperAnnuationManager(objSpineUserIdentity);
                List<DraroTro.BO.Tax.SuperAnnuation> objSuperAnn = objSuperAnnuationObj.GetList();

                int includePrevSalMedicalInsArrearGrossIncome = 0;
                int.TryParse(SpinePayCommon.BLL.AppSetUpManager.GetSetupValue(setup, "IncPrevSalForm24Q"), out includePrevSalMedicalInsArrearGrossIncome);

                int previousJobDataRequired = 0;
                // A missing or non-numeric PrevJob value leaves 0. A value of 1 zeroes
                // previous-employer salary and TDS for every employee and switches the tax columns
                // to the fields that exclude the previous employer.
                int.TryParse(SpinePayCommon.BLL.AppSetUpManager.GetSetupValue(setup, "PrevJob"), out previousJobDataRequired);

                List<DraroTro.BO.Tax.Form16D> AdjListForChallan = null;
                // Deductee rows for all challans are fetched in one call using every challan
                // serial number, then split per challan in memory by form16b_sr_no inside the
                // challan loop. When there are no challans the list stays null and is never read.
                if (form16b != null)
                {
                    List<int> sample = form16b.Select(a => a.sr_no).ToList();
                    AdjListForChallan = TdschalObj.GetList16D(sample);
                }
                // str holds the whole return file; errstr collects missing-data messages, and each
                // message after the first is preceded by a newline so the log holds one message
                // per line.
                StringBuilder str = new StringBuilder();
                StringBuilder errstr = new StringBuilder(); //to log the missing data. E.g. No pan number for some employee.

                // Column titles for the FH record, written only in csv mode. The variable dt is
                // later reassigned to a new list for each record group rather than cleared, so
                // each col alias keeps its own list.
                List<string> dt = new List<string>();
                dt.Add("Line Number");
                dt.Add("Record Type");
                dt.Add("File Type");
                dt.Add("Upload Type");
                dt.Add("File Creation Date");
                dt.Add("File Sequence No.");
                dt.Add("Uploader Type");
                dt.Add("TAN of Employer");
                dt.Add("Total No.of Batches");
                dt.Add("Name of Return Preparation Utility");
                dt.Add("Record Hash(Not applicable)");
                dt.Add("FVU Version(Not applicable)");
                dt.Add("File Hash(Not applicable)");
                dt.Add("Sam Version(Not applicable)");
                dt.Add("SAM Hash(Not applicable)");
                dt.Add("SCM Version(Not applicable)");
                dt.Add("SCM Hash(Not applicable)");
                dt.Add("Consolidated file hash");

                List<string> col = dt;
                // In csv mode a title row is written before the data row; each title is followed
                // by a separator, so the row ends with a trailing comma. Caret output gets no
                // title rows at all.
                if (sep == ",")
                {
                    foreach (string s in col)
                    {
                        str.Append(s);
                        str.Append(sep);
                    }
                    str.AppendLine();
                }

                // FH record: line number, record type, file type, upload type, creation date,
                // sequence, uploader type, TAN, batch count, utility name, then hash and version
                // columns left empty.
                lineNo++;
                str.Append(lineNo);
                str.Append(sep);
                str.Append("FH"); //headerFlag
                str.Append(sep);
                str.Append("SL1");
                str.Append(sep);
                str.Append("R");
                str.Append(sep);
                // Creation date uses the local clock in day-month-year digits, so 5 March 2021 is
                // written as 05032021.
                str.Append(DateTime.Now.ToString("ddMMyyyy"));
                str.Append(sep);
                // File sequence "1"; the batch count "1" two fields later matches the batch number
                // "1" written in every later record.
                str.Append("1");
                str.Append(sep);
                str.Append("D");
                str.Append(sep);
                str.Append(Comp.tan_no);
                str.Append(sep);
                str.Append("1");
                str.Append(sep); //totalBatches
                str.Append(keptby);
                str.Append(sep);
                // Seven empty hash and version columns; the last field has no trailing separator
                // before the line ends.
                str.Append("");
                str.Append(sep);
                str.Append("");
                str.Append(sep);
                str.Append("");
                str.Append(sep);
                str.Append("");
                str.Append(sep);
                str.Append("");
                str.Append(sep);
                str.Append("");
                str.Append(sep);
                str.Append("");
                str.Append(sep);
                str.Append("");
                str.AppendLine();

                /*2. Batch Header*/
                dt = new List<string>();
                dt.Add("Line Number");
                dt.Add("Record Type");
                dt.Add("Batch Number");
                dt.Add("Count of Challan/transfer voucher Records");
                dt.Add("Form Number");
                dt.Add("Transaction Type   (Not applicable)");
                dt.Add("Batch Updation Indicator  (Not applicable)");
                dt.Add("Original Token Number (Token Number of Regular statement) - (Not applicable) of the statement");
                dt.Add("Token no.of previous regular statement(Form no. 24Q).");
                dt.Add("Token Number of the statement submitted -(Not applicable)");
                dt.Add("Token Number date - (Not applicable)");
                dt.Add("Last TAN of Deductor / Employer / Collector(Used for Verification) (Not applicable)");
                dt.Add("TAN of Deductor / Employer");
                dt.Add(" Receipt number(eight digit) provided by TIN");
                dt.Add("PAN of Deductor / Employer");
                dt.Add("Assessment Yr");
                dt.Add("Financial Yr");
                dt.Add("Period");
                dt.Add("Name of Employer / Deductor");
                dt.Add("Employer / Deductor Branch / Division");
                dt.Add("Employer / Deductor  Address1");
                dt.Add("Employer  / Deductor  Address2");
                dt.Add("Employer  / Deductor  Address3");
                dt.Add("Employer  / Deductor  Address4");
                dt.Add("Employer  / Deductor  Address5");
                dt.Add("Employer  / Deductor  State");
                dt.Add("Employer  / Deductor  PIN");
                dt.Add("Employer  / Deductor Email ID");
                dt.Add("Employer / Deductor's STD code");
                dt.Add("Employer  / Deductor 's Tel-Phone No.");
                dt.Add("Change of Address of employer / Deductor  since last Return");
                dt.Add("Deductor Type");
                dt.Add("Name of Person responsible for paying salary / Deduction");
                dt.Add("Designation of the Person responsible for paying salary / Deduction");
                dt.Add("Responsible Person's  Address1");
                dt.Add("Responsible Person's  Address2");
                dt.Add("Responsible Person's  Address3");
                dt.Add("Responsible Person's  Address4");
                dt.Add("Responsible Person's  Address5");
                dt.Add("Responsible Person's State");
                dt.Add("Responsible Person's PIN");
                dt.Add("Responsible Person's Email ID");
                dt.Add("Mobile number");
                dt.Add("Responsible Person's STD Code");
                dt.Add("Responsible Person's Tel - Phone No.");
                dt.Add("Change of Address of Responsible person since last Return");
                dt.Add("Batch Total of - Total of Deposit Amount as per Challan");
                dt.Add("Unmatched challan count");
                dt.Add("Count of Salary Details Records");
                dt.Add("Batch Total of - Gross Total Income as per Salary Detail");
                dt.Add("AO Approval");
                dt.Add("Whether regular statement for Form 24Q filed for earlier period");
                dt.Add("Last Deductor Type");
                dt.Add("State Name");
                dt.Add("PAO Code");
                dt.Add("DDO Code");
                dt.Add("Ministry Name");
                dt.Add("Ministry Name Other");
                dt.Add("PAN of Responsible Person");
                dt.Add("PAO Registration No");
                dt.Add("DDO Registration No");
                dt.Add("Employer / Deductor's STD code (Alternate)");
                dt.Add("Employer  / Deductor 's Tel - Phone No. (Alternate)");
                dt.Add("Employer / Deductor Email ID(Alternate)");
                dt.Add("Responsible Person's STD Code (Alternate)");
                dt.Add("Responsible Person's Tel - Phone No. (Alternate)");
                dt.Add("Responsible Person's Email ID (Alternate)");
                dt.Add("Account Office Identification Number (AIN) of PAO/ TO/ CDDO");
                dt.Add("Goods and Service Tax Number (GSTN)");
                dt.Add("Count of Section 194P Details  Records");
                dt.Add("Batch Total of - Gross Total Income as per Section 194P Detail Records");
                dt.Add("Record Hash  (Not applicable)");

                // Title row for the BH record, again only in csv mode.
                List<string> col1 = dt;
                if (sep == ",")
                {

                    foreach (string s in col1)
                    {
                        str.Append(s);
                        str.Append(sep);
                    }
                    str.AppendLine();
                }

                // BH record: the single batch with its counts, statement details, employer and
                // responsible-person blocks, totals and government deductor fields.
                lineNo++;
                str.Append(lineNo);
                str.Append(sep);  //line number
                str.Append("BH"); //Record Type
                str.Append(sep);
                str.Append("1");  //batch
                str.Append(sep);
                // Count of challan records in this batch. When no challans were found, "1" is
                // written because exactly one nil CD record is produced later in that case.
                if (form16b != null)
                {
                    str.Append(form16b.Count);   //no.of challans
                    str.Append(sep);
                }
                else
                {
                    str.Append("1");   //no.of challans
                    str.Append(sep);
                }
                str.Append("24Q"); //Form No
                str.Append(sep);
                // Three empty fields for transaction type, batch updation indicator and original
                // token number.
                str.Append(sep);
                str.Append(sep);
                str.Append(sep);
                // The previous acknowledgement number fills the column for the token of the
                // previous regular statement, followed by empty token, token-date and last-TAN
                // columns.
                str.Append(objForm24Q.PreviousAckNo);
                str.Append(sep);
                str.Append(sep);
                str.Append(sep);
                str.Append(sep); //(Filler)
                str.Append(Comp.tan_no);
                str.Append(sep);
                str.Append(sep);
                str.Append(Comp.pan_no);
                str.Append(sep);
                // Assessment year is ToYear followed by the last two digits of the next year:
                // ToYear 2020 gives "2020" + "21" = "202021".
                string tt = string.Format("{0}{1}", objForm24Q.ToYear, (objForm24Q.ToYear + 1).ToString().Substring(2));
                str.Append(tt);
                str.Append(sep);
                str.Append(fyear7); //financial year
                str.Append(sep);
                // Period is written as Q plus the quarter number, e.g. quarter 3 gives "Q3".
                str.Append(string.Format("Q{0}", objForm24Q.quarter.ToString()));
                str.Append(sep);
                str.Append(Comp.com_name);
                str.Append(sep);
                str.Append(Sign.Branch);
                str.Append(sep);
                // Each employer address line is capped at 25 characters: a 30-character flat
                // number keeps its first 25, a shorter one is written whole.
                if (Comp.T_FlatNo.Length >= 25)
                {
                    str.Append(Comp.T_FlatNo.Substring(0, 25));
                    str.Append(sep);
                }
                else
                {
                    str.Append(Comp.T_FlatNo);
                    str.Append(sep);
                }

                if (Comp.T_Building.Length >= 25)
                {
                    str.Append(Comp.T_Building.Substring(0, 25));
                    str.Append(sep);
                }
                else
                {
                    str.Append(Comp.T_Building);
                    str.Append(sep);
                }

                if (Comp.T_Road.Length >= 25)
                {
                    str.Append(Comp.T_Road.Substring(0, 25));
                    str.Append(sep);
                }
                else
                {
                    str.Append(Comp.T_Road);
                    str.Append(sep);
                }

                if (Comp.T_Area.Length >= 25)
                {
                    str.Append(Comp.T_Area.Substring(0, 25));
                    str.Append(sep);
                }
                else
                {
                    str.Append(Comp.T_Area);
                    str.Append(sep);
                }

                if (Comp.T_City.Length >= 25)
                {
                    str.Append(Comp.T_City.Substring(0, 25));
                    str.Append(sep);
                }
                else
                {
                    str.Append(Comp.T_City);
                    str.Append(sep);
                }


                // The state code comes from the request object, not from the company master; the
                // same value is used for the responsible person's state.
                str.Append(objForm24Q.State);
                str.Append(sep);


                // PIN is capped at 6 characters, email at 75, STD code at 5 and phone at 10, using
                // the same keep-the-prefix rule as the address lines.
                if (Comp.T_Pin.Length >= 6)
                {
                    str.Append(Comp.T_Pin.Substring(0, 6));
                    str.Append(sep);
                }
                else
                {
                    str.Append(Comp.T_Pin);
                    str.Append(sep);
                }


                if (Comp.email.Length >= 75)
                {
                    str.Append(Comp.email.Substring(0, 75));
                    str.Append(sep);
                }
                else
                {
                    str.Append(Comp.email);
                    str.Append(sep);
                }


                if (Comp.stdcode.Length >= 5)
                {
                    str.Append(Comp.stdcode.Substring(0, 5));
                    str.Append(sep);
                }
                else
                {
                    str.Append(Comp.stdcode);
                    str.Append(sep);
                }


                if (Comp.phone.Length >= 10)
                {
                    str.Append(Comp.phone.Substring(0, 10));
                    str.Append(sep);
                }
                else
                {
                    str.Append(Comp.phone);
                    str.Append(sep);
                }


                // The request's change-of-address flag fills the employer change column; the same
                // flag is written again later for the responsible person's change column.
                str.Append(objForm24Q.RD_EmpAddChange);
                str.Append(sep);
                str.Append(objForm24Q.DeductorType);
                str.Append(sep);

                // to log the missing data
                if (string.IsNullOrEmpty(Comp.tan_no) || string.IsNullOrEmpty(Comp.pan_no))
                {
                    errstr.Append("PAN / TAN of Company not entered.");
                }

                // When the payer is the employer, the authorised person's name and designation are
                // used with the company's address; otherwise the signatory's own name, designation
                // and address are used. Both branches write the same number of fields.
                if (objForm24Q.RD_PayingIsEmployer == "Y")
                {
                    // Name is capped at 75 characters and designation at 20, the same limits as in
                    // the signatory branch.
                    if (Sign.AuthoName.Length >= 75)
                    {
                        str.Append(Sign.AuthoName.Substring(0, 75));
                        str.Append(sep);
                    }
                    else
                    {
                        str.Append(Sign.AuthoName);
                        str.Append(sep);
                    }

                    if (Sign.AuthoDesig.Length >= 20)
                    {
                        str.Append(Sign.AuthoDesig.Substring(0, 20));
                        str.Append(sep);
                    }
                    else
                    {
                        str.Append(Sign.AuthoDesig);
                        str.Append(sep);
                    }

                    // The company address lines, city, state and PIN are repeated here as the
                    // responsible person's address, with the same caps as the employer block.
                    if (Comp.T_FlatNo.Length >= 25)
                    {
                        str.Append(Comp.T_FlatNo.Substring(0, 25));
                        str.Append(sep);
                    }
                    else
                    {
                        str.Append(Comp.T_FlatNo);
                        str.Append(sep);
                    }

                    if (Comp.T_Building.Length >= 25)
                    {
                        str.Append(Comp.T_Building.Substring(0, 25));
                        str.Append(sep);
                    }
                    else

                    {
                        str.Append(Comp.T_Building);
                        str.Append(sep);
                    }

                    if (Comp.T_Road.Length >= 25)
                    {
                        str.Append(Comp.T_Road.Substring(0, 25));
                        str.Append(sep);
                    }
                    else
                    {
                        str.Append(Comp.T_Road);
                        str.Append(sep);
                    }

                    if (Comp.T_Area.Length >= 25)
                    {
                        str.Append(Comp.T_Area.Substring(0, 25));
                        str.Append(sep);
                    }
                    else
                    {
                        str.Append(Comp.T_Area);
                        str.Append(sep);
                    }

                    if (Comp.T_City.Length >= 25)
                    {
                        str.Append(Comp.T_City.Substring(0, 25));
                        str.Append(sep);
                    }
                    else
                    {
                        str.Append(Comp.T_City);
                        str.Append(sep);
                    }


                    str.Append(objForm24Q.State);
                    str.Append(sep);


                    if (Comp.T_Pin.Length >= 6)
                    {
                        str.Append(Comp.T_Pin.Substring(0, 6));
                        str.Append(sep);
                    }
                    else
                    {
                        str.Append(Comp.T_Pin);
                        str.Append(sep);
                    }
                }
                else
                {
                    // Signatory branch: name and designation from the signature record, then its
                    // own flat, building, road, area and city, each capped at 25, the request's
                    // state and a 6-character PIN.
                    if (Sign.SignName.Length >= 75)
                    {
                        str.Append(Sign.SignName.Substring(0, 75));
                        str.Append(sep);
                    }
                    else
                    {
                        str.Append(Sign.SignName); //Person responsible
                        str.Append(sep);
                    }

                    if (Sign.SignDesig.Length >= 20)
                    {
                        str.Append(Sign.SignDesig.Substring(0, 20));
                        str.Append(sep);
                    }
                    else
                    {
                        str.Append(Sign.SignDesig);
                        str.Append(sep);
                    }

                    if (Sign.FlatNo.Length >= 25)
                    {
                        str.Append(Sign.FlatNo.Substring(0, 25));
                        str.Append(sep);
                    }
                    else
                    {
                        str.Append(Sign.FlatNo);
                        str.Append(sep);
                    }

                    if (Sign.Building.Length >= 25)
                    {
                        str.Append(Sign.Building.Substring(0, 25));
                        str.Append(sep);
                    }
                    else
                    {
                        str.Append(Sign.Building);
                        str.Append(sep);
                    }

                    if (Sign.Road.Length >= 25)
                    {
                        str.Append(Sign.Road.Substring(0, 25));
                        str.Append(sep);
                    }
                    else
                    {
                        str.Append(Sign.Road);
                        str.Append(sep);
                    }

                    if (Sign.Area.Length >= 25)
                    {
                        str.Append(Sign.Area.Substring(0, 25));
                        str.Append(sep);
                    }
                    else
                    {
                        str.Append(Sign.Area);
                        str.Append(sep);
                    }

                    if (Sign.City.Length >= 25)
                    {
                        str.Append(Sign.City.Substring(0, 25));
                        str.Append(sep);
                    }
                    else
                    {
                        str.Append(Sign.City);
                        str.Append(sep);
                    }

                    str.Append(objForm24Q.State);
                    str.Append(sep);

                    if (Sign.Pincode.Length >= 6)
                    {
                        str.Append(Sign.Pincode.Substring(0, 6));
                        str.Append(sep);
                    }
                    else
                    {
                        str.Append(Sign.Pincode);
                        str.Append(sep);
                    }

                }

                // Email, mobile, STD code and phone always come from the signature record,
                // whichever branch supplied the name and address.
                if (Sign.Email.Length >= 75)
                {
                    str.Append(Sign.Email.Substring(0, 75));
                    str.Append(sep);
                }
                else
                {
                    str.Append(Sign.Email);
                    str.Append(sep);
                }

                // The mobile number is written without any length cap.
                str.Append(Sign.Mobile); //Mobile number
                str.Append(sep);
                if (Sign.STDCode.Length >= 5)
                {
                    str.Append(Sign.STDCode.Substring(0, 5));
                    str.Append(sep);
                }
                else
                {
                    str.Append(Sign.STDCode);
                    str.Append(sep);
                }

                // An exactly 10-character phone is written whole under this test, just as under
                // the >= test used elsewhere, so output matches the other phone fields.
                if (Sign.Phone.Length > 10)
                {
                    str.Append(Sign.Phone.Substring(0, 10));
                    str.Append(sep);
                }
                else
                {
                    str.Append(Sign.Phone);
                    str.Append(sep);
                }
                str.Append(objForm24Q.RD_EmpAddChange); //Flag
                str.Append(sep);
                double tot = 0;
                if (form16b != null)
                {
                    // Batch deposit total sums tax, surcharge, cess, higher cess, interest and
                    // others over all challans without rounding and without latefilefee, so it can
                    // differ from the sum of the rounded per-challan totals written in the CD
                    // records. For example, challans of 1000.20 and 500.30 tax with nothing else
                    // give 1500.50.
                    tot = (form16b.Sum(a => a.amt) + form16b.Sum(b => b.SurCharge) + form16b.Sum(c => c.Cess) + form16b.Sum(d => d.HCess) + form16b.Sum(e => e.Interest) + form16b.Sum(f => f.Others)); //challanTaxTotal			
                }
                str.Append(string.Format("{0:0.00}", tot));
                str.Append(sep); //challanTaxTotal

                // Empty unmatched-challan count.
                str.Append(sep);

                // Salary details are reported only in quarter 4: the count of Form16 rows and the
                // sum of their bal4 values. Other quarters write "0" and an empty total.
                if (objForm24Q.quarter == 4)
                {
                    int form16Count = 0;
                    double bal4Total = 0;
                    if (form16 != null && form16.Count > 0)
                    {
                        bal4Total = form16.Sum(a => a.bal4);
                        form16Count = form16.Count;
                    }
                    str.Append(form16Count);
                    str.Append(sep);
                    str.Append(string.Format("{0:0.00}", bal4Total) ?? "");

                    str.Append(sep);
                }
                else
                {
                    str.Append("0");
                    str.Append(sep);
                    str.Append(sep);
                }

                // AO approval is always "N"; the earlier-regular-statement flag comes from the
                // request, followed by an empty last deductor type.
                str.Append("N");
                str.Append(sep);
                str.Append(objForm24Q.RD_PreviousAck);
                str.Append(sep);
                str.Append(sep);
                // The state name is written only for deductor types S, E, H and N; every other
                // type gets an empty field.
                if (strDeductorType == "S" || strDeductorType == "E" || strDeductorType == "H" || strDeductorType == "N")
                {
                    str.Append(objForm24Q.State);
                    str.Append(sep);
                }
                else
                {
                    str.Append(sep);
                }

                // For deductor type "A" an empty PAO code stops generation before anything is
                // written to disk, with ErrMsg explaining what to update.
                if (strDeductorType == "A" && Comp.PAOCode == "")
                {
                    ErrMsg = "PAO Code is mandatory for Deductor type central govt (A). Please update the Company Master.";
                    return false;
                }
                else if (strDeductorType == "A" || strDeductorType == "S" || strDeductorType == "D" ||
                    strDeductorType == "E" || strDeductorType == "G" || strDeductorType == "H" || strDeductorType == "L" || strDeductorType == "N")
                {
                    // For the eight listed government deductor types the company's PAO code is
                    // written; other types leave the column empty. The DDO and ministry columns
                    // below follow the same pattern.
                    str.Append(Comp.PAOCode);
                    str.Append(sep);
                }
                else
                {
                    str.Append(sep);
                }

                // Same early stop as the PAO check, for an empty DDO code with deductor type "A".
                if (strDeductorType == "A" && Comp.DDOCode == "")
                {
                    ErrMsg = "DDO Code is Mandatory For Deductor type central govt (A). Please update the Company Master.";
                    return false;
                }
                else
            if (strDeductorType == "A" || strDeductorType == "S" || strDeductorType == "D" ||
                    strDeductorType == "E" || strDeductorType == "G" || strDeductorType == "H" || strDeductorType == "L" || strDeductorType == "N")
                {
                    str.Append(Comp.DDOCode);
                    str.Append(sep);
                }
                else
                {
                    str.Append(sep);

                }

                if (strDeductorType == "A" || strDeductorType == "S" || strDeductorType == "D" ||
                    strDeductorType == "E" || strDeductorType == "G" || strDeductorType == "H" || strDeductorType == "L" || strDeductorType == "N")
                {
                    // Ministry code for government deductor types; for others the column is empty.
                    str.Append(strMinistryType);
                    str.Append(sep);
                }
                else
                {
                    str.Append(sep);
                }

                if (strDeductorType == "A" || strDeductorType == "S" || strDeductorType == "D" ||
                    strDeductorType == "E" || strDeductorType == "G" || strDeductorType == "H" || strDeductorType == "L" || strDeductorType == "N")
                {
                    // The free-text ministry name is written only when the ministry code is "99";
                    // any other code leaves this column empty.
                    if (strMinistryType == "99")
                    {
                        str.Append(strMinistryOtherType);
                        str.Append(sep);
                    }
                    else
                    {
                        str.Append(sep);
                    }
                }
                else
                {
                    str.Append(sep);

                }
                // PAN of the responsible person; a null or empty PAN writes an empty field and
                // logs a warning, but generation continues.
                str.Append(Sign.PanNo);

                str.Append(sep);
                if (string.IsNullOrEmpty(Sign.PanNo))
                {
                    if (errstr.Length > 0)
                    {
                        errstr.Append(Environment.NewLine);
                    }

                    errstr.Append("Pan no for Signature is not available.");
                }
                // Nine empty columns: PAO and DDO registration numbers, the six alternate contact
                // fields and the AIN.
                str.Append(sep);
                str.Append(sep);
                str.Append(sep);
                str.Append(sep);
                str.Append(sep);
                str.Append(sep);
                str.Append(sep);
                str.Append(sep);
                str.Append(sep);
                str.Append(Comp.Gstn);
                str.Append(sep);
                // The Section 194P count and total are 0 and 0.00 in quarter 4 and empty in other
                // quarters.
                if (objForm24Q.quarter == 4)
                {
                    str.Append(0);
                }
                else
                {
                    str.Append("");
                }

                str.Append(sep); //Count of Section 194P Details  Record
                if (objForm24Q.quarter == 4)
                {
                    str.Append(string.Format("{0:0.00}", 0) ?? "");
                }
                else
                {
                    str.Append("");
                }

                str.Append(sep); //Batch Total of - Gross Total Income as per Section 194P Detail Records

                str.AppendLine();


                /*3. Challan Detail*/
                dt = new List<string>();
                dt.Add("Line Number");
                dt.Add("Record Type");
                dt.Add("Batch Number");
                dt.Add("Challan-Detail Record Number");
                dt.Add("Count of Deductee / Party Records");
                dt.Add("NIL Challan Indicator");
                dt.Add("Challan Updation Indicator  (Not applicable)");
                dt.Add("Filler 2  (Not applicable)");
                dt.Add("Filler 3  (Not applicable)");
                dt.Add("Filler 4  (Not applicable)");
                dt.Add("Last Challan Serial No. ( Used for Verification) (Not applicable)");
                dt.Add("Bank Challan No");
                dt.Add("Last Transfer Voucher No ( Used for Verification)  (Not applicable)");
                dt.Add("DDO Serial No.of Form No. 24G");
                dt.Add("Last Bank - Branch Code / Form 24G Receipt Number(Used for Verification) (Not applicable)");
                dt.Add("Bank - Branch Code / Form 24G Receipt Number");
                dt.Add("Last Date of 'Bank Challan / Transfer Voucher ( Used for Verification)  (Not applicable)");
                dt.Add("Date of 'Bank Challan / Transfer Voucher'");
                dt.Add("Filler 5  (Not applicable)");
                dt.Add("Filler 6  (Not applicable)");
                dt.Add("Section");
                dt.Add("'Oltas TDS / TCS - Income Tax '");
                dt.Add("'Oltas TDS / TCS - Surcharge '");
                dt.Add("'Oltas TDS / TCS - Cess'");
                dt.Add("Oltas TDS / TCS - Interest Amount");
                dt.Add("Oltas TDS / TCS - Others (amount)");
                dt.Add("Total of Deposit Amount as per Challan/Transfer Voucher Number  (" +
                    " 'Oltas TDS/ TCS - Income Tax ' +  " +
                    "'Oltas TDS / TCS - Surcharge ' +  " +
                    "'Oltas TDS/ TCS - Cess'  +  " +
                    "Oltas TDS/ TCS - Interest Amount + " +
                    "Fee + " +
                    "Oltas TDS/ TCS - Others (amount)");
                dt.Add("Last Total of Deposit Amount as per Challan ( Used for Verification)");
                dt.Add("Total Tax Deposit Amount as per deductee annexure  " +
                    "(Total Sum of 324)\t" +
                    "'TDS / TCS - Income Tax '\t" +
                    "'TDS / TCS - Surcharge '\t" +
                    "'TDS / TCS - Cess'");
                dt.Add("TDS / TCS -Income Tax");
                dt.Add("TDS / TCS -Surcharge");
                dt.Add("TDS / TCS - Cess");
                dt.Add("Sum of 'Total Income Tax Deducted at Source' (TDS/ TCS - Income Tax + TDS/TCS - Cess )");
                dt.Add("TDS / TCS - Interest Amount");
                dt.Add("TDS / TCS - Others (amount)");
                dt.Add("Cheque / DD No. (if any)");
                dt.Add("By Book entry /Cash");
                dt.Add("Remarks");
                dt.Add("Fee");
                dt.Add("Minor Head of Challan");
                dt.Add("Record Hash  (Not applicable)");
                // Title row for CD records, written once before the first challan in csv mode.
                List<string> col2 = dt;
                if (sep == ",")
                {

                    foreach (string s in col2)
                    {
                        str.Append(s);
                        str.Append(sep);
                    }
                    str.AppendLine();
                }

                // Challan record number runs 1, 2, 3 across the challans, and each DD row repeats
                // its parent's number so the two can be matched.
                int challanDetailRecNo = 0;
                if (form16b != null)
                {
                    foreach (DraroTro.BO.Tax.Form16B form16bObj in form16b)
                    {
                        lineNo++;
                        challanDetailRecNo++;
                        // Deductee rows belonging to this challan, matched on the challan serial
                        // number.
                        List<DraroTro.BO.Tax.Form16D> AdjList = AdjListForChallan.Where(a => a.form16b_sr_no == form16bObj.sr_no).ToList();

                        // Number of DD rows that follow this CD record; it is also used to decide
                        // whether a line break is written after each DD row.
                        int deductorRec = AdjList.Count; //deducteeRecordCnt
                        str.Append(lineNo);
                        str.Append(sep);
                        str.Append("CD"); //RecType
                        str.Append(sep);
                        str.Append("1");   //BatchNo
                        str.Append(sep);
                        str.Append(challanDetailRecNo); //ChallanDetailNo
                        str.Append(sep);
                        str.Append(deductorRec); //DeductorRecordNo
                        str.Append(sep);
                        str.Append("N"); //NilChallanIndicator
                        str.Append(sep);
                        // Five empty columns: challan updation indicator, three fillers and last
                        // challan serial number.
                        str.Append(sep);
                        str.Append(sep);
                        str.Append(sep);
                        str.Append(sep);
                        str.Append(sep);
                        // Bank challan number is cut to its first 5 characters when longer.
                        if (form16bObj.ChallanNo.Length >= 5)
                        {
                            str.Append(form16bObj.ChallanNo.Substring(0, 5));
                            str.Append(sep);
                        }
                        else
                        {
                            str.Append(form16bObj.ChallanNo);
                            str.Append(sep);
                        }

                        // Three empty columns: last transfer voucher number, DDO serial number and
                        // last bank-branch code.
                        str.Append(sep);
                        str.Append(sep);
                        str.Append(sep);
                        // The BSR code is cut to 7 characters when longer, or left-padded with
                        // zeros when shorter: "12345" becomes "0012345".
                        if (form16bObj.BSRCode.Length >= 7)
                        {
                            str.Append(form16bObj.BSRCode.Substring(0, 7));
                            str.Append(sep);
                        }
                        else
                        {
                            str.Append(form16bObj.BSRCode.PadLeft(7, '0'));
                            str.Append(sep);
                        }

                        // Empty last-date column, then the challan date as day-month-year digits.
                        str.Append(sep);
                        str.Append(form16bObj.dt.ToString("ddMMyyyy"));
                        str.Append(sep);
                        str.Append(sep);
                        str.Append(sep);
                        // The section code 92B goes in the challan record only for years up to
                        // 201213; later years leave it blank, and the DD record carries it
                        // instead.
                        if (fyear7 <= 201213)
                        {
                            str.Append("92B");
                            str.Append(sep);
                        }
                        else
                        {
                            str.Append(sep);
                        }

                        // Adding 0.49 before rounding to zero places lifts any fractional amount
                        // to the next whole number under ordinary rounding: 1000.20 becomes
                        // 1000.69 and rounds to 1001, while 1000.00 becomes 1000.49 and stays
                        // 1000. Surcharge, cess, interest and others are rounded the same way.
                        double chln = SylaTec.CommonFunctions.RoundOff(form16bObj.amt + 0.49, 0);

                        str.Append(string.Format("{0:0.00}", chln));
                        str.Append(sep);
                        double surcharge = SylaTec.CommonFunctions.RoundOff(form16bObj.SurCharge + 0.49, 0);
                        str.Append(string.Format("{0:0.00}", surcharge));
                        str.Append(sep);

                        // Education cess and higher-education cess are combined into one cess
                        // column before rounding.
                        double cess = SylaTec.CommonFunctions.RoundOff(form16bObj.Cess + form16bObj.HCess + 0.49, 0);
                        str.Append(string.Format("{0:0.00}", cess));
                        str.Append(sep);


                        double interst = SylaTec.CommonFunctions.RoundOff(form16bObj.Interest + 0.49, 0);
                        str.Append(string.Format("{0:0.00}", interst));
                        str.Append(sep);

                        double others = SylaTec.CommonFunctions.RoundOff(form16bObj.Others + 0.49, 0);
                        str.Append(string.Format("{0:0.00}", others));
                        str.Append(sep);


                        // Challan total adds the five rounded parts to the unrounded late fee:
                        // 1001 tax, 0 surcharge, 41 cess, 0 interest, 0 others and 200.00 fee give
                        // 1242.00.
                        double tax = chln + surcharge + cess + interst + others + form16bObj.latefilefee;
                        str.Append(string.Format("{0:0.00}", tax));
                        str.Append(sep);

                        // Empty last-total column.
                        str.Append(sep);

                        // Unrounded tax + surcharge + cess + higher cess; it is written both as
                        // the deductee-annexure total and as the total-tax-deducted column. For
                        // example, 1000.20 tax and 40.01 cess give 1040.21.
                        double chktax1 = form16bObj.amt + form16bObj.SurCharge + form16bObj.Cess + form16bObj.HCess;

                        str.Append(string.Format("{0:0.00}", chktax1));
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", form16bObj.amt));
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", form16bObj.SurCharge));
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", form16bObj.Cess + form16bObj.HCess));
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", chktax1));
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", form16bObj.Interest));
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", form16bObj.Others));
                        str.Append(sep);
                        // Cheque column: book entry leaves it blank, cash writes "0", e-payment
                        // (Epayment 1) leaves it blank, and anything else writes the cheque
                        // number.
                        if (form16bObj.BookEntry == "Y")
                        {
                            str.Append(sep);
                        }
                        else if (form16bObj.PayMode == "Cash")
                        {
                            str.Append("0");
                            str.Append(sep);
                        }
                        else if (form16bObj.Epayment == 1) //EPayment = 1 means Pay in Govt Bank
                        {
                            str.Append(sep);
                        }
                        else
                        {
                            if (form16bObj.chqno == "" && fyear7 == 201213)
                            {
                                str.Append(sep);
                            }
                            else
                            {
                                str.Append(form16bObj.chqno);
                                str.Append(sep);
                            }
                        }

                        // The book-entry flag is written as given, then the remarks column is left
                        // empty.
                        str.Append(form16bObj.BookEntry);
                        str.Append(sep);
                        str.Append(sep);
                        // Late fee in two decimals, then the minor head "200" except for the
                        // 201213 year, where it is left blank.
                        str.Append(string.Format("{0:0.00}", form16bObj.latefilefee));
                        str.Append(sep); //fee
                        str.Append(fyear7 == 201213 ? "" : "200");
                        str.Append(sep);
                        // A line break follows the CD record only when DD rows come next;
                        // otherwise the break is left to the end-of-challan check below.
                        if (AdjList.Count > 0)
                        {
                            str.AppendLine();
                        }

                        int deducteeRecordNo = 0;
                        // In csv mode a DD title row is written before the deductee rows of each
                        // challan that has any.
                        if (AdjList.Count > 0)
                        {
                            dt = new List<string>();
                            dt.Add("Line Number");
                            dt.Add("Record Type");
                            dt.Add("Batch Number");
                            dt.Add("Challan-Detail Record Number");
                            dt.Add("Deductee / Party Detail Record No");
                            dt.Add("Mode");
                            dt.Add("Employee Serial No (Employee Reference Number provided by Employer)");
                            dt.Add("Deductee / Party Code  (Not applicable)");
                            dt.Add("Last Employee / Party  PAN ( Used for Verification)  (Not applicable)");
                            dt.Add("Employee PAN ");
                            dt.Add("Last  Employee/Party PAN Ref. No. (Not applicable)");
                            dt.Add("PAN Ref. No.");
                            dt.Add("Name of Employee / Party");
                            dt.Add("TDS / TCS -Income Tax for the period");
                            dt.Add("TDS / TCS -Surcharge  for the period");
                            dt.Add("TDS / TCS -Cess");
                            dt.Add("Total Income Tax Deducted at Source (TDS / TCS Income Tax+ TDS / TCS Surcharge + TDS / TCS -Cess)");
                            dt.Add("Last Total Income Tax Deducted at Source (Income Tax +Surcharge+Cess)  ( Used for Verification)  (Not applicable)");
                            dt.Add("Total Tax Deposited");
                            dt.Add("Last Total Tax Deposited  ( Used for Verification)  (Not applicable)");
                            dt.Add("Total Value of Purchase  (Not applicable)");
                            dt.Add("Amount of Payment  / Credit (Rs.)");
                            dt.Add("Date on which Amount paid / Credited");
                            dt.Add("Date on which tax Deducted");
                            dt.Add("Date of Deposit");
                            dt.Add("Rate at which Tax Deducted / Collected (Not applicable)");
                            dt.Add("Grossing up Indicator  (Not applicable)");
                            dt.Add("Book Entry / Cash Indicator  (Not applicable)");
                            dt.Add("Date of furnishing Tax Deduction Certificate  (Not applicable)");
                            dt.Add("Remarks 1 (Reason for non-deduction / lower deduction/ higher deduction)");
                            dt.Add("Remarks  (For future use)");
                            dt.Add("Remarks   (For future use)");
                            dt.Add("Section Code under which payment made");
                            dt.Add("Certificate number issued by the Assessing Officer u/s 197 for non-deduction/lower deduction.");
                            dt.Add("Filler 1");
                            dt.Add("Filler 2");
                            dt.Add("Filler 3");
                            dt.Add("Filler 4");
                            dt.Add("Filler 5");
                            dt.Add("Filler 6");
                            dt.Add("Filler 7");
                            dt.Add("Filler 8");
                            dt.Add("Filler 9");
                            dt.Add("Filler 10");
                            dt.Add("Filler 11");
                            dt.Add("Filler 12");
                            dt.Add("Filler 13");
                            dt.Add("Filler 14");
                            dt.Add("Filler 15");
                            dt.Add("Filler 16");
                            dt.Add("Filler 17");
                            dt.Add("Filler 18");
                            dt.Add("Filler 19");
                            dt.Add("Record Hash  (Not applicable");

                            List<string> col3 = dt;
                            if (sep == ",")
                            {

                                foreach (string s in col3)
                                {
                                    str.Append(s);
                                    str.Append(sep);
                                }
                                str.AppendLine();
                            }
                        }

                        // One DD record per deductee row of this challan, numbered 1, 2, 3 within
                        // the challan.
                        foreach (DraroTro.BO.Tax.Form16D obj in AdjList)
                        {
                            lineNo++;
                            deducteeRecordNo++;

                            str.Append(lineNo);
                            str.Append(sep); //line number
                            str.Append("DD"); //Record Type
                            str.Append(sep);
                            str.Append("1"); //batchNumber
                            str.Append(sep);
                            str.Append(challanDetailRecNo);
                            str.Append(sep);
                            str.Append(deducteeRecordNo);
                            str.Append(sep);
                            // Mode "O", then emp_code; emp_t_code follows only for quarter 4 when
                            // chkShowEmpCode is set, then one empty column before the PAN.
                            str.Append("O"); //Mode
                            str.Append(sep);
                            str.Append(obj.objEmployee.emp_code);
                            str.Append(sep);
                            if (objForm24Q.chkShowEmpCode && objForm24Q.quarter == 4)
                            {
                                str.Append(obj.objEmployee.emp_t_code);
                                str.Append(sep);
                            }
                            else
                            {
                                str.Append("");
                                str.Append(sep);
                            }

                            str.Append(sep);
                            // A PAN longer than 10 characters is cut to 10. A missing PAN writes
                            // the placeholder PANNOTAVBL and logs the employee with the challan
                            // number and date, and the row is still written.
                            if (!string.IsNullOrEmpty(obj.objEmployee.Pan_no_new))
                            {
                                if (obj.objEmployee.Pan_no_new.Length > 10)
                                {
                                    str.Append(obj.objEmployee.Pan_no_new.Substring(0, 10));
                                    str.Append(sep);
                                }
                                else
                                {
                                    str.Append(obj.objEmployee.Pan_no_new);
                                    str.Append(sep);
                                }
                            }
                            else
                            {
                                str.Append("PANNOTAVBL");
                                str.Append(sep); //PAN No.
                                if (errstr.Length > 0)
                                {
                                    errstr.Append(Environment.NewLine);
                                }

                                errstr.Append("PAN # NOT AVAILABLE : Emp Code :" + obj.objEmployee.emp_name + "-" + obj.objEmployee.emp_t_code +
                                    ", Challan no : " + form16bObj.ChallanNo + ", Date : " + SylaTec.CommonFunctions.FormatDate(form16bObj.dt) + ".");
                            }

                            // Two empty columns: last PAN reference number and PAN reference
                            // number.
                            str.Append(""); //PAN Ref No.
                            str.Append(sep);
                            str.Append(""); //PAN Ref No.
                            str.Append(sep);
                            // The employee name is cut to 75 characters when longer.
                            if (obj.objEmployee.emp_name.Length > 75)
                            {
                                str.Append(obj.objEmployee.emp_name.Substring(0, 75));
                                str.Append(sep);
                            }
                            else
                            {
                                str.Append(obj.objEmployee.emp_name);
                                str.Append(sep);
                            }

                            // Tax deducted is the amount less its adjustment, and cess is cess
                            // less its adjustment plus higher cess: Amt 5000, Adjamt 1000, Cess
                            // 200, Adjcess 40, HCess 0 give 4000.00 and 160.00.
                            str.Append(string.Format("{0:0.00}", obj.Amt - obj.Adjamt));
                            str.Append(sep); //TaxDeducted
                            str.Append(string.Format("{0:0.00}", obj.SurCharge));
                            str.Append(sep); //Sur Charge
                            str.Append(string.Format("{0:0.00}", (obj.Cess - obj.Adjcess) + obj.HCess));
                            str.Append(sep);
                            // Total deducted and total deposited use the same formula, so both
                            // columns carry the same value; with the figures above and no
                            // surcharge, each is 4160.00.
                            double taxDedCurrPeriod = (obj.Amt - obj.Adjamt) + obj.SurCharge + (obj.Cess - obj.Adjcess) + obj.HCess;
                            str.Append(string.Format("{0:0.00}", taxDedCurrPeriod));
                            str.Append(sep);
                            str.Append(""); //Empty for blank challan. Only Normal Challan
                            str.Append(sep);
                            double totTaxDeposited = (obj.Amt - obj.Adjamt) + obj.SurCharge + (obj.Cess - obj.Adjcess) + obj.HCess;
                            str.Append(string.Format("{0:0.00}", totTaxDeposited));
                            str.Append(sep);
                            // Empty last-total-deposited and total-value-of-purchase columns, then
                            // the amount paid or credited.
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            // A zero or negative taxable income writes 0.00 and logs a "Salary
                            // Paid is ZERO" warning naming the employee and challan.
                            if (obj.TaxIncome > 0)
                            {
                                str.Append(string.Format("{0:0.00}", obj.TaxIncome));
                                str.Append(sep);
                            }
                            else
                            {
                                str.Append(string.Format("{0:0.00}", 0));
                                str.Append(sep);

                                if (errstr.Length > 0)
                                {
                                    errstr.Append(Environment.NewLine);
                                }

                                errstr.Append(string.Format("Salary Paid is ZERO : {0}-{1}, Challan no : {2}, Date : {3}.", obj.objEmployee.emp_name, obj.objEmployee.emp_t_code, form16bObj.ChallanNo, form16bObj.dt));
                            }

                            // DepDate fills both the amount-paid and tax-deducted date columns,
                            // and the challan date fills the date of deposit.
                            str.Append(form16bObj.DepDate.ToString("ddMMyyyy"));
                            str.Append(sep);
                            str.Append(form16bObj.DepDate.ToString("ddMMyyyy"));
                            str.Append(sep);
                            str.Append(form16bObj.dt.ToString("ddMMyyyy"));
                            str.Append(sep);
                            // Four empty columns: rate, grossing-up indicator, book entry
                            // indicator and certificate date.
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            // Only reason codes A, B or C are written, upper-cased so lower-case
                            // input also passes; any other code leaves the remark empty.
                            if (obj.Reason.ToUpper() == "A" || obj.Reason.ToUpper() == "B" || obj.Reason.ToUpper() == "C")
                            {
                                str.Append(obj.Reason.ToUpper());
                                str.Append(sep);
                            }
                            else
                            {
                                str.Append("");
                                str.Append(sep);
                            }

                            // Two future-use remarks stay empty, then the section code 92B is
                            // written only for years after 201213, the reverse of the CD record's
                            // rule.
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append(fyear7 > 201213 ? "92B" : "");
                            str.Append(sep);
                            // Nineteen empty filler columns and the empty record hash.
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            str.Append("");
                            str.Append(sep);
                            // Line breaks go between DD rows only; the last row of a challan is
                            // ended by the between-challan check or, for the final challan, by the
                            // line break after the challan section.
                            if (deducteeRecordNo < deductorRec)
                            {
                                str.AppendLine();
                            }
                        }

                        // A line break is written between challans but not after the last one.
                        if (challanDetailRecNo < form16b.Count)
                        {
                            str.AppendLine();
                        }
                    }
                }
                else
                {
                    // With no challans, one nil challan record is written with zero deductees,
                    // indicator "Y" and zero amounts so the batch still carries a challan.
                    lineNo++;
                    challanDetailRecNo++;
                    str.Append(lineNo);
                    str.Append(sep); //line number
                    str.Append("CD"); //Record Type
                    str.Append(sep);
                    str.Append("1"); //batchNumber
                    str.Append(sep);
                    str.Append(challanDetailRecNo);
                    str.Append(sep);
                    str.Append("0"); //emplyeereccnt
                    str.Append(sep);
                    str.Append("Y");
                    str.Append(sep); //NIL Challan Indicator
                    // Empty columns from challan updation indicator through last date of challan,
                    // the columns that describe a real payment.
                    str.Append(sep);
                    str.Append(sep);
                    str.Append(sep);
                    str.Append(sep);
                    str.Append(sep);
                    str.Append(sep);
                    str.Append(sep);
                    str.Append(sep);
                    str.Append(sep);
                    str.Append(sep);
                    str.Append(sep);

                    // The nil challan date is the quarter's last day in day-month-year digits;
                    // quarter 4 belongs to the next calendar year, so FromYear 2019 gives 31032020
                    // while quarter 1 gives 30062019.
                    if (objForm24Q.quarter == 1)
                    {
                        str.Append(string.Format("3006{0}", objForm24Q.FromYear));
                        str.Append(sep);
                    }
                    else if (objForm24Q.quarter == 2)
                    {
                        str.Append(string.Format("3009{0}", objForm24Q.FromYear));
                        str.Append(sep);
                    }
                    else if (objForm24Q.quarter == 3)
                    {
                        str.Append(string.Format("3112{0}", objForm24Q.FromYear));
                        str.Append(sep);
                    }
                    else if (objForm24Q.quarter == 4)
                    {
                        str.Append(string.Format("3103{0}", (objForm24Q.FromYear + 1)));
                        str.Append(sep);
                    }

                    str.Append(sep);
                    str.Append(sep);
                    // The section code follows the same rule as in real challan records.
                    str.Append(fyear7 <= 201213 ? "92B" : "");
                    str.Append(sep);

                    // Zero deposit amounts for tax, surcharge, cess, interest, others and the
                    // total, then an empty last-total column.
                    str.Append("0.00");
                    str.Append(sep); //'Oltas TDS / TCS (tax)'
                    str.Append("0.00");
                    str.Append(sep); //'Oltas TDS / TCS (Sur)'
                    str.Append("0.00");
                    str.Append(sep); //'Oltas TDS / TCS (cess)'
                    str.Append("0.00");
                    str.Append(sep); //'Oltas TDS / TCS (Interest)'
                    str.Append("0.00");
                    str.Append(sep); //'Oltas TDS / TCS (Other)'
                    str.Append("0.00");
                    str.Append(sep); //Total of Deposit Amount

                    str.Append(sep);

                    // Zero deductee-annexure amounts, then empty cheque, book-entry and remarks
                    // columns, a 0.00 fee and an empty minor head.
                    str.Append("0.00");
                    str.Append(sep); //Total Tax Deposit Amount as per deductee annexure
                    str.Append("0.00");
                    str.Append(sep); //'TDS / TCS (Income Tax)
                    str.Append("0.00");
                    str.Append(sep); //'TDS / TCS (Sur)
                    str.Append("0.00");
                    str.Append(sep); //'TDS / TCS (cess)
                    str.Append("0.00");
                    str.Append(sep); //'TDS / TCS (ToTax)
                    str.Append("0.00");
                    str.Append(sep); //'TDS / TCS (Interest)
                    str.Append("0.00");
                    str.Append(sep); //'TDS / TCS (Other)

                    str.Append(sep);
                    str.Append(sep);
                    str.Append(sep);

                    str.Append("0.00");
                    str.Append(sep);

                    str.Append(sep);
                }
                // Ends the last CD or DD line, whose break was held back by the between-record
                // checks.
                str.AppendLine();

                // SD record number runs 1, 2, 3 over the Form16 rows; each S16 and C6A row repeats
                // it to point at its SD record.
                int recordNo = 0;
                // Salary detail records are written only in quarter 4 and only when Form16 rows
                // were loaded.
                if (form16 != null && objForm24Q.quarter == 4)
                {
                    /*4. Salary Detail*/
                    dt = new List<string>();
                    dt.Add("Line Number");
                    dt.Add("Record Type");
                    dt.Add("Batch Number");
                    dt.Add("Challan-Detail Record Number");
                    dt.Add("Mode");
                    dt.Add("Filler7");
                    dt.Add("Employee PAN");
                    dt.Add("PAN Ref. No.");
                    dt.Add("Name of the employee");
                    dt.Add("Category of Employee");
                    dt.Add("Date from which employed with the current Employer");
                    dt.Add("Date to which employed with the current Employer");
                    dt.Add("Total amount of salary (refer note 4 on the physical Form 24Q)");
                    dt.Add("Filler 8");
                    dt.Add("Count of ' Salary Details  - Section 16 Detail ' Records  associated with this Deductee");
                    dt.Add("Gross Total of 'Total Deduction under section 16' under  associated Salary Details  - Section 16 Detail");
                    dt.Add("Income chargeable under the head Salaries (335-336)");
                    dt.Add("Income (including loss from house property) under any head other than income under the head 'salaries' offered for TDS [section 192 (2B)]");
                    dt.Add("Gross Total Income (351 + 352 + 354)");
                    dt.Add("Last Gross Total Income  ( Used for Verification)  (Not applicable)");
                    dt.Add("Count of ' Salary Details  - Chapter VI-A Detail ' Records  associated with Deductee - Chapter VIA Detail.");
                    dt.Add("Gross Total of 'Amount deductible under provisions of chapter VI-A' under  associated ' Salary Details  - Chapter VIA Detail '");
                    dt.Add("Total Taxable Income");
                    dt.Add("Income Tax on Total Income");
                    dt.Add("Surcharge");
                    dt.Add("Education Cess");
                    dt.Add("Income Tax Relief u/s 89 when salary etc is paid in arrear or advance");
                    dt.Add("Net Income Tax payable");
                    dt.Add("Total amount of tax deducted at source for the whole year");
                    dt.Add("Shortfall in tax deduction (+)/Excess tax deduction(-) [345-346)");
                    dt.Add("Aggregate amount of deductions admissible under section 80C 80CCC and 80CCD(1)");
                    dt.Add("Remarks2");
                    dt.Add("Remarks3");
                    dt.Add("Taxable Amount on which tax is deducted by the current employer");
                    dt.Add("Reported Taxable Amount on which tax is deducted by previous employer(S)");
                    dt.Add("Total Amount of tax deducted at source by the current employer for the whole year [aggregate of the amount in column 323 of Annexure I for all the four quarters in respect of each employee]");
                    dt.Add("Reported amount of Tax deducted at source by previous employer(s)/deductor(s) (income in respect of which included in computing tota");
                    dt.Add("Whether tax deducted at Higher rate due to non furnishing of PAN by deductee");
                    dt.Add("Aggregate rent payment exceeds rupees one lakh during previous year : Y/N");
                    dt.Add("count of PAN no of land loard");
                    dt.Add("PAN of landlord 1");
                    dt.Add("Name of landlord 1");
                    dt.Add("PAN of landlord 2");
                    dt.Add("Name of landlord 2");
                    dt.Add("PAN of landlord 3");
                    dt.Add("Name of landlord 3");
                    dt.Add("PAN of landlord 4");
                    dt.Add("Name of landlord 4");
                    dt.Add("Interest paid  to the lender under the head 'Income from house property'");
                    dt.Add("Count of PAN of the lender");
                    dt.Add("PAN of lender 1");
                    dt.Add("Name of lender 1");
                    dt.Add("PAN of lender 2");
                    dt.Add("Name of lender 2");
                    dt.Add("PAN of lender 3");
                    dt.Add("Name of lender 3");
                    dt.Add("PAN of lender 4");
                    dt.Add("Name of lender 4");
                    dt.Add("contributions approved superannuation fund");
                    dt.Add("Name of the superannuation fund");
                    dt.Add("Date from which the employee has contributed to the superannuation fund");
                    dt.Add("Date to which the employee has contributed to the superannuation fund");
                    dt.Add("The amount of contribution repaid on account of principal and interest from superannuation fund");
                    dt.Add("The average rate of deduction of tax during the preceding three years");
                    dt.Add("The amount of tax deducted on repayment of superannuation fund");
                    dt.Add("total 19 + 63 Gross total income including contribution repaid on account of principal and interest from superannuation fund");
                    dt.Add("Gross Salary as per provisions contained in sec.17(1) Greater than or equal to Zero. No value to be quoted for statements pertaining prior to FY 2018-19. Mandatory to mention value for statements pertaining to FY 2018-19 onwards");
                    dt.Add(" Value of perquisites [section 17(2)] (as per FormNo.12BA wherever applicable)");
                    dt.Add(" Profits in lieu of salary [section 17(3)] (as per FormNo.12BA wherever applicable)");
                    dt.Add("Travel concession or assistance [section 10(5)]");
                    dt.Add("Death-cum-retirement gratuity [section 10(10)]");
                    dt.Add(" Commuted value of pension [section 10(10A)]");
                    dt.Add("Cash equivalent of leave salary encashment [section 10(10AA)]");
                    dt.Add("House rent allowance [section 10(13A)]");
                    dt.Add(" Amount of any other exemption under section 10");
                    dt.Add("Total amount of exemption claimed under section 10");
                    dt.Add("Income under the head other sources offered for TDS [section 192 (2B)]");
                    dt.Add("Rebate under section 87A");
                    dt.Add("Whether opting for taxation u/s 115BAC?");
                    dt.Add("Other special allowances under section 10(14) ");
                    dt.Add("Filler 9  (Not applicable)");
                    dt.Add("Filler 10  (Not applicable)");
                    dt.Add("Filler 11  (Not applicable)");
                    dt.Add("Filler 12  (Not applicable)");
                    dt.Add("Filler 13  (Not applicable)");
                    dt.Add("Filler 14  (Not applicable)");
                    dt.Add("Filler 15  (Not applicable)");
                    dt.Add("Record Hash  (Not applicable)");
                    List<string> col4 = dt;
                    if (sep == ",")
                    {

                        foreach (string s in col4)
                        {
                            str.Append(s);
                            str.Append(sep);
                        }
                        str.AppendLine();
                    }


                    // One SD record per Form16 row, each followed by its S16 and C6A child
                    // records.
                    foreach (DraroTro.BO.Tax.Form16 form16Obj in form16)
                    {
                        // Per-employee accumulators are reset for every Form16 row, so amounts
                        // from one employee never carry into the next.
                        int exps = 0;
                        int exps_ = 0;
                        int recordCnt = 0;
                        double prptax = 0;
                        double pfeecmpny = 0;
                        double prevsalary = 0;
                        double prevTDS = 0;
                        double SECANNUALAMT = 0;
                        double SECATAMT = 0;
                        double SECTDSDEP = 0;
                        double dedk = 0;
                        double diff = 0;
                        double inctotaltax = 0;
                        List<string> ownerName = null;
                        List<string> ownerPAN = null;

                        List<string> ownerName1 = null;
                        List<string> ownerPAN1 = null;

                        bool ss = objTaxProjObj.IsSeniorCitizen(SylaTec.CommonFunctions.MonthYear(form16Obj.FromDate), form16Obj.objEmployee.do_birth);
                        bool superss = objTaxProjObj.IsSuperSeniorCitizen(SylaTec.CommonFunctions.MonthYear(form16Obj.FromDate), form16Obj.objEmployee.do_birth);
                        string oldRegime = string.Empty;
                        // The regime flag for the Form16 row's year maps 0 to "N" and any other
                        // value to "Y". Years before 2020 or after 2026 leave oldRegime empty, and
                        // many later columns test oldRegime == "Y".
                        if (form16Obj.ForYear >= 2020)
                        {
                            if (form16Obj.ForYear == 2020)
                            {
                                oldRegime = form16Obj.objEmployee.Taxregime_2021 == 0 ? "N" : "Y";
                            }
                            else if (form16Obj.ForYear == 2021)
                            {
                                oldRegime = form16Obj.objEmployee.Taxregime_2122 == 0 ? "N" : "Y";
                            }
                            else if (form16Obj.ForYear == 2022)
                            {
                                oldRegime = form16Obj.objEmployee.Taxregime_2223 == 0 ? "N" : "Y";
                            }
                            else if (form16Obj.ForYear == 2023)
                            {
                                oldRegime = form16Obj.objEmployee.Taxregime_2324 == 0 ? "N" : "Y";
                            }
                            else if (form16Obj.ForYear == 2024)
                            {
                                oldRegime = form16Obj.objEmployee.Taxregime_2425 == 0 ? "N" : "Y";
                            } else if (form16Obj.ForYear == 2025)
                            {
                                oldRegime = form16Obj.objEmployee.Taxregime_2526 == 0 ? "N" : "Y";
                            }else if (form16Obj.ForYear== 2026)
                            {
                                oldRegime = form16Obj.objEmployee.Taxregime_2627 == 0 ? "N" : "Y";
                            }
                        }


                        // SD record takes the next running line number.
                        lineNo++;
                        recordNo++;


                        //Land lord details
                        List<DraroTro.BO.Tax.Expenses> exps1 = objExpensesDB.GetList(form16Obj.objEmployee.emp_code, new DateTime(objForm24Q.FromYear, 4, 1),
                            new DateTime(objForm24Q.ToYear, 3, 31), "P", "R");

                        // exps counts every rent record returned, including ones skipped below for
                        // a blank PAN or for being past the fourth; a null list counts as 0.
                        exps = Convert.ToInt32(exps1?.ToList().Count);
                        if (exps1 != null)
                        {
                            // At most four landlords are kept. When chkGenfileWithoutPan is set,
                            // landlords with a blank PAN are skipped and their rent is left out of
                            // dedk, so dedk sums only the rent of kept landlords.
                            int j = 0;
                            ownerName = new List<string>();
                            ownerPAN = new List<string>();
                            foreach (DraroTro.BO.Tax.Expenses objExp in exps1)
                            {
                                if (j > 3)
                                {
                                    break;
                                }

                                if (!objForm24Q.chkGenfileWithoutPan)
                                {
                                    ownerName.Add(objExp.HOwnerName);
                                    ownerPAN.Add(objExp.HOwnerPan);
                                    dedk = dedk + objExp.amt;
                                    j++;
                                }
                                else
                                {
                                    if (objExp.HOwnerPan.Trim() != string.Empty)
                                    {
                                        ownerName.Add(objExp.HOwnerName);
                                        ownerPAN.Add(objExp.HOwnerPan);
                                        dedk = dedk + objExp.amt;
                                        j++;
                                    }
                                }
                            }
                        }

                        //Housing Loan Details (HL)
                        List<DraroTro.BO.Tax.Expenses> exps2 =
                      objExpensesDB.GetList(form16Obj.objEmployee.emp_code, new DateTime(objForm24Q.FromYear, 4, 1), new DateTime(objForm24Q.ToYear, 3, 31), "H", "L");

                        exps_ = Convert.ToInt32(exps2?.ToList().Count);
                        if (exps2 != null)
                        {
                            // At most four lenders are kept, with no PAN test; diff sums the loan
                            // amounts of the kept records.
                            int k = 0;
                            ownerName1 = new List<string>();
                            ownerPAN1 = new List<string>();
                            foreach (DraroTro.BO.Tax.Expenses objExp in exps2)
                            {
                                if (k > 3)
                                {
                                    break;
                                }

                                ownerName1.Add(objExp.HOwnerName);
                                ownerPAN1.Add(objExp.HOwnerPan);
                                diff = diff + objExp.amt;
                                k++;
                            }
                        }

                        DraroTro.BO.EmployeeInfo.PreviousJobSalary prevSalRecord = prevSal?.Where(x => x.emp_code == form16Obj.objEmployee.emp_code && x.FromFy == objForm24Q.FromYear && x.ToFy == objForm24Q.ToYear)
                            .FirstOrDefault();
                        if (prevSalRecord != null)
                        {
                            prptax = prevSalRecord.ProfTax;
                            pfeecmpny = prevSalRecord.TotalPF;
                        }

                        //PrevEmp=PrevSal/PrevTax
                        prevsalary = form16Obj.PrevSal;
                        prevTDS = form16Obj.PrevTds;
                        // With PrevJob set to 1 the previous employer's salary and TDS are both
                        // zeroed here, which removes them from the salary total, taxable salary
                        // and TDS columns below.
                        if (previousJobDataRequired == 1)
                        {
                            prevsalary = 0;
                            prevTDS = 0;
                        }

                        // Superannuation record for this employee and year. Amt is the
                        // contribution repaid, IncludeTds becomes SECATAMT and TdsDeduct becomes
                        // SECTDSDEP; with no record all three stay 0.
                        DraroTro.BO.Tax.SuperAnnuation secAndAnnAmt = objSuperAnn?.Where(x => x.emp_code == form16Obj.objEmployee.emp_code && Convert.ToInt32(x.FromYear) == objForm24Q.FromYear && Convert.ToInt32(x.ToYear) == objForm24Q.ToYear).FirstOrDefault();
                        if (secAndAnnAmt != null)
                        {
                            SECANNUALAMT = secAndAnnAmt.Amt;
                            SECATAMT = secAndAnnAmt.IncludeTds;
                            SECTDSDEP = secAndAnnAmt.TdsDeduct;
                        }

                        // SD record: line number, record type, batch, SD record number and mode
                        // "A".
                        str.Append(lineNo);
                        str.Append(sep); //line number
                        str.Append("SD"); //Record Type
                        str.Append(sep);
                        str.Append("1"); //batchNumber
                        str.Append(sep);
                        str.Append(recordNo);
                        str.Append(sep);
                        str.Append("A"); //Mode
                        str.Append(sep);

                        // emp_t_code is written only when chkShowEmpCode is set; quarter is always
                        // 4 inside this loop.
                        if (objForm24Q.chkShowEmpCode && objForm24Q.quarter == 4)
                        {
                            str.Append(form16Obj.objEmployee.emp_t_code);
                            str.Append(sep);
                        }
                        else
                        {
                            str.Append(sep);
                        }

                        if (!string.IsNullOrEmpty(form16Obj.objEmployee.Pan_no_new))
                        {
                            // The PAN is trimmed and then cut to at most 10 characters.
                            str.Append(form16Obj.objEmployee.Pan_no_new.Trim().Substring(0,
                                form16Obj.objEmployee.Pan_no_new.Trim().Length <= 10 ? form16Obj.objEmployee.Pan_no_new.Trim().Length : 10));
                            str.Append(sep);
                        }
                        else
                        {
                            // A missing PAN writes PANNOTAVBL and logs the employee code and name;
                            // the record is still written.
                            str.Append("PANNOTAVBL");
                            str.Append(sep); //PAN No.

                            if (errstr.Length > 0)
                            {
                                errstr.Append(Environment.NewLine);
                            }
                            errstr.Append("PAN # NOT AVAILABLE : Emp Code :" + form16Obj.objEmployee.emp_t_code + ", Name :" + form16Obj.objEmployee.emp_name);
                        }

                        // Empty PAN reference column, then the trimmed employee name cut to 75
                        // characters.
                        str.Append(sep); //PAN Ref No.
                        str.Append(form16Obj.objEmployee.emp_name.Trim().Substring(0,
                            form16Obj.objEmployee.emp_name.Trim().Length <= 75 ? form16Obj.objEmployee.emp_name.Trim().Length : 75));
                        str.Append(sep);


                        // The employee category compares birthdays against the start of March of
                        // ToYear moved on one month. Anyone who turned 80 before that date is "O";
                        // else anyone past 60 (65 when FromYear is before 2011) is "S"; else women
                        // are "W" and everyone else "G".
                        var startDateOfQrt = SylaTec.CommonFunctions.GetStartDateOfMonth(Convert.ToInt32(string.Format("{0}03", objForm24Q.ToYear)));
                        if (form16Obj.objEmployee.do_birth.Value.AddYears(80) < startDateOfQrt.AddMonths(1))
                        {
                            str.Append("O");
                            str.Append(sep);
                        }
                        else if (form16Obj.objEmployee.do_birth.Value.AddYears(objForm24Q.FromYear >= 2011 ? 60 : 65) < startDateOfQrt.AddMonths(1))
                        {
                            str.Append("S");
                            str.Append(sep);
                        }
                        else if (form16Obj.objEmployee.sex == "F")
                        {
                            str.Append("W");
                            str.Append(sep);
                        }
                        else
                        {
                            str.Append("G");
                            str.Append(sep);
                        }

                        // Employees who joined on or before the start of April of FromYear get the
                        // year's first day, e.g. 01042019; later joiners get their own joining
                        // date in the same digit format.
                        if (form16Obj.objEmployee.do_join <= SylaTec.CommonFunctions.GetStartDateOfMonth(Convert.ToInt32(string.Format("{0}04", objForm24Q.FromYear))))
                        {
                            str.Append(string.Format("0104{0}", objForm24Q.FromYear));
                            str.Append(sep);
                        }
                        else
                        {
                            str.Append(string.Format("{0:00}", form16Obj.objEmployee.do_join.Value.Day) + string.Format("{0:00}", form16Obj.objEmployee.do_join.Value.Month) + string.Format("{0:00}", form16Obj.objEmployee.do_join.Value.Year));
                            str.Append(sep); //FFORM
                        }

                        DateTime qrtDt;
                        // The employed-to date defaults to the last day of March of ToYear and is
                        // moved earlier when the employee left before that.
                        qrtDt = SylaTec.CommonFunctions.GetLastDateOfMonth(3, objForm24Q.ToYear); //LR LAST_QUARTER

                        // Setup value Form16Date of 1 selects the resignation date; any other
                        // value, including a missing one read as 0, selects the leaving date.
                        int getRetiredEmpIDorLPD = Convert.ToInt32(setup?.Where(x => x.SetupType == "Form16Date").FirstOrDefault().SetupValue);
                        if (getRetiredEmpIDorLPD == 1) //DO_RESIGN
                        {
                            if (form16Obj.objEmployee.do_resign < qrtDt && form16Obj.objEmployee.do_resign != null)
                            {
                                qrtDt = Convert.ToDateTime(form16Obj.objEmployee.do_resign);
                            }
                        }
                        else
                        {
                            if (form16Obj.objEmployee.do_left < qrtDt && form16Obj.objEmployee.do_left != null)
                            {
                                qrtDt = Convert.ToDateTime(form16Obj.objEmployee.do_left);
                            }
                        }

                        str.Append(string.Format("{0:00}", qrtDt.Day) + string.Format("{0:00}", qrtDt.Month) + string.Format("{0:00}", qrtDt.Year));
                        str.Append(sep); //TODATE

                        // Total salary includes the previous employer's salary unless PrevJob
                        // zeroed it.
                        str.Append(string.Format("{0:0.00}", (form16Obj.gross_sal + prevsalary)) ?? "");
                        str.Append(sep);
                        str.Append(sep); //Filler 8
                        // Counts the Section 16 deductions that are positive; the same three >0
                        // tests decide which S16 records are written later, so the count and the
                        // S16 rows always agree.
                        recordCnt = 0;
                        if (form16Obj.std_ded > 0)
                        {
                            recordCnt++;
                        }

                        if (form16Obj.Ea > 0)
                        {
                            recordCnt++;
                        }

                        if (form16Obj.Pt > 0)
                        {
                            recordCnt++;
                        }

                        str.Append(recordCnt);
                        str.Append(sep);
                        // bal2 is written as the total Section 16 deduction.
                        str.Append(string.Format("{0:0.00}", form16Obj.bal2) ?? "");
                        str.Append(sep);
                        double taxablesal = 0;
                        // Income chargeable under salaries: bal1 500000, prevsalary 100000 and
                        // bal2 52500 give 547500.00.
                        taxablesal = form16Obj.bal1 + prevsalary - form16Obj.bal2;
                        str.Append(string.Format("{0:0.00}", taxablesal) ?? "");
                        str.Append(sep);
                        // The loss column is 0 when oldRegime is "Y"; otherwise Loss is negated,
                        // so a loss stored as 200000 is written as -200000.00.
                        str.Append(string.Format("{0:0.00}", oldRegime == "Y" ? 0 : -form16Obj.Loss) ?? "");
                        str.Append(sep);
                        // bal4 is written as gross total income and kept in inctotaltax as the cap
                        // for the 80C group and the base of the superannuation total.
                        str.Append(string.Format("{0:0.00}", (form16Obj.bal4)) ?? "");
                        str.Append(sep);
                        inctotaltax = form16Obj.bal4;
                        // Empty last-gross-total column.
                        str.Append(sep); //Last Gross Total Income
                        recordCnt = 0;
                        // This count uses >= 0, so a zero amount still counts a slot. It therefore
                        // matches the number of C6A records below only when the same conditions
                        // hold there. Those records also require oldRegime other than "Y", except
                        // for 80CCD(2), which is written for every regime.
                        if (form16Obj.DedVI_Addamt1 >= 0)
                        {
                            recordCnt++;
                        }

                        if (form16Obj.DedVI_Addamt2 >= 0)
                        {
                            recordCnt++;
                        }

                        if (form16Obj.DedVI_Addamt3 >= 0)
                        {
                            recordCnt++;
                        }

                        if (form16Obj.DedVI_Addamt4 >= 0)
                        {
                            recordCnt++;
                        }

                        if (form16Obj.DedVI_Addamt5 >= 0)
                        {
                            recordCnt++;
                        }

                        if (form16Obj.DedVI_Addamt6 >= 0)
                        {
                            recordCnt++;
                        }

                        if (form16Obj.DedVI_Addamt7 >= 0)
                        {
                            recordCnt++;
                        }

                        if (form16Obj.Dedvi_AddAmt8 >= 0)
                        {
                            recordCnt++;
                        }

                        if (form16Obj.dedvi_addamt9 >= 0)
                        {
                            recordCnt++;
                        }

                        if (form16Obj.dedvi_addamt10 >= 0)
                        {
                            recordCnt++;
                        }

                        if (form16Obj.dedvi_addamt11 +
                            form16Obj.dedvi_addamt12 +
                            form16Obj.dedvi_addamt13 +
                            form16Obj.dedvi_addamt14 +
                            form16Obj.dedvi_addamt15 +
                            form16Obj.dedvi_addamt16 +
                            form16Obj.dedvi_addamt17 >= 0)
                        {
                            recordCnt++;
                        }
                        // When oldRegime is "Y" the only C6A record written is 80CCD(2), which has
                        // no regime test, so the count is forced to 1.
                        if (oldRegime == "Y")
                        {
                            recordCnt = 1;
                        }
                        str.Append(recordCnt);
                        str.Append(sep);
                        // bal5 is the Chapter VI-A total and TotalIncome the taxable income.
                        str.Append(string.Format("{0:0.00}", form16Obj.bal5) ?? "");
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", form16Obj.TotalIncome) ?? "");
                        str.Append(sep);

                        // With PrevJob 1 the current-employer tax, surcharge, cess and payable are
                        // used, and the shortfall is payable less TDS. Otherwise the WithPrev
                        // figures are used, and payable is rebuilt from them.
                        if (previousJobDataRequired == 1)
                        {
                            str.Append(string.Format("{0:0.00}", form16Obj.Tax) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.SurCharge) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.Cess) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.sec89) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.tax_payable) ?? "");
                            str.Append(sep);
                            // TDS for the year adds superannuation TDS only when IncludeTds is 0:
                            // tds 40000, prevTDS 5000, SECATAMT 0 and SECTDSDEP 1000 give
                            // 46000.00.
                            str.Append(string.Format("{0:0.00}", form16Obj.tds + prevTDS + (SECATAMT == 0 ? SECTDSDEP : 0)) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.tax_payable - (form16Obj.tds + prevTDS + (SECATAMT == 0 ? SECTDSDEP : 0))) ?? "");
                            str.Append(sep);
                        }
                        else
                        {
                            // Net payable is tax less the 87A rebate plus surcharge and cess less
                            // relief: 60000 - 12500 + 0 + 1900 - 0 = 49400.00, and with 46000
                            // deducted the shortfall column shows 3400.00.
                            str.Append(string.Format("{0:0.00}", form16Obj.TaxWithPrev) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.SurchargeWithPrev) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.CessWithPrev) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.sec89) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}",
                                form16Obj.TaxWithPrev - form16Obj.D88 + form16Obj.SurchargeWithPrev + form16Obj.CessWithPrev - form16Obj.sec89) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.tds + prevTDS + (SECATAMT == 0 ? SECTDSDEP : 0)) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}",
                                form16Obj.TaxWithPrev - form16Obj.D88 + form16Obj.SurchargeWithPrev + form16Obj.CessWithPrev - form16Obj.sec89 -
                                (form16Obj.tds + prevTDS + (SECATAMT == 0 ? SECTDSDEP : 0))) ?? "");
                            str.Append(sep);
                        }

                        // The aggregate of 80C, 80CCC and 80CCD(1) is capped at gross total
                        // income: 150000 + 10000 + 20000 = 180000 against bal4 120000 writes
                        // 120000.00.
                        if (inctotaltax < (form16Obj.DedVI_Addamt1 + form16Obj.DedVI_Addamt2 + form16Obj.DedVI_Addamt3))
                        {
                            str.Append(string.Format("{0:0.00}", inctotaltax) ?? "");
                            str.Append(sep);
                        }
                        else
                        {
                            str.Append(string.Format("{0:0.00}", (form16Obj.DedVI_Addamt1 + form16Obj.DedVI_Addamt2 + form16Obj.DedVI_Addamt3)) ?? "");
                            str.Append(sep);
                        }

                        // Two empty remark columns.
                        str.Append(sep); //Remarks2
                        str.Append(sep); //Remarks3

                        // Current and previous employer splits of taxable salary and TDS; the
                        // previous parts are 0 when PrevJob zeroed them.
                        str.Append(string.Format("{0:0.00}", form16Obj.gross_sal) ?? "");
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", prevsalary) ?? "");
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", form16Obj.tds) ?? "");
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", prevTDS) ?? "");
                        str.Append(sep);
                        // Pan_no_new may be null or empty here, as the PAN check above allows.
                        // "Y" is written for a blank value or for the placeholder "PANNOTAVBL".
                        str.Append((string.IsNullOrWhiteSpace(form16Obj.objEmployee.Pan_no_new) || form16Obj.objEmployee.Pan_no_new.Trim() == "PANNOTAVBL") ? "Y" : "N");
                        str.Append(sep);

                        // Landlord details are reported only when kept rent exceeds 100000 and
                        // there is at least one rent record, and not when chkGenfileWithoutPan is
                        // set; every "N" path writes "N", "0" and eight empty PAN/name columns.
                        if (dedk > 100000)
                        {
                            if (exps == 0 || objForm24Q.chkGenfileWithoutPan)
                            {
                                str.Append("N").Append(sep);
                                str.Append("0").Append(sep);
                                str.Append(sep);
                                str.Append(sep);
                                str.Append(sep);
                                str.Append(sep);
                                str.Append(sep);
                                str.Append(sep);
                                str.Append(sep);
                                str.Append(sep);
                            }
                            else
                            {
                                // "Y", the full rent record count from exps, then up to four PAN
                                // and name pairs, with empty strings for missing slots.
                                str.Append("Y").Append(sep);
                                str.Append(exps);
                                str.Append(sep);
                                str.Append(ownerPAN.Count > 0 ? ownerPAN[0] : "");
                                str.Append(sep);
                                str.Append(ownerName.Count > 0 ? ownerName[0] : "");
                                str.Append(sep);
                                str.Append(ownerPAN.Count > 1 ? ownerPAN[1] : "");
                                str.Append(sep);
                                str.Append(ownerName.Count > 1 ? ownerName[1] : "");
                                str.Append(sep);
                                str.Append(ownerPAN.Count > 2 ? ownerPAN[2] : "");
                                str.Append(sep);
                                str.Append(ownerName.Count > 2 ? ownerName[2] : "");
                                str.Append(sep);
                                str.Append(ownerPAN.Count > 3 ? ownerPAN[3] : "");
                                str.Append(sep);
                                str.Append(ownerName.Count > 3 ? ownerName[3] : "");
                                str.Append(sep);
                            }
                        }
                        else
                        {
                            str.Append("N").Append(sep);
                            str.Append("0").Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                        }


                        // Lender details are written when the kept housing-loan amounts sum above
                        // 0, with the count taken from all returned records.
                        if (diff > 0)
                        {
                            str.Append("Y").Append(sep);
                            str.Append(exps_);
                            str.Append(sep);
                            str.Append(ownerPAN1.Count > 0 ? ownerPAN1[0] : "");
                            str.Append(sep);
                            str.Append(ownerName1.Count > 0 ? ownerName1[0] : "");
                            str.Append(sep);
                            str.Append(ownerPAN1.Count > 1 ? ownerPAN1[1] : "");
                            str.Append(sep);
                            str.Append(ownerName1.Count > 1 ? ownerName1[1] : "");
                            str.Append(sep);
                            str.Append(ownerPAN1.Count > 2 ? ownerPAN1[2] : "");
                            str.Append(sep);
                            str.Append(ownerName1.Count > 2 ? ownerName1[2] : "");
                            str.Append(sep);
                            str.Append(ownerPAN1.Count > 3 ? ownerPAN1[3] : "");
                            str.Append(sep);
                            str.Append(ownerName1.Count > 3 ? ownerName1[3] : "");
                            str.Append(sep);
                        }
                        else
                        {
                            str.Append("N").Append(sep);
                            str.Append("0").Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                        }


                        // Superannuation columns are filled only when a repaid contribution above
                        // 0 exists; otherwise "N" and seven empty columns.
                        if (SECANNUALAMT > 0)
                        {
                            str.Append("Y");
                            str.Append(sep);
                            str.Append(secAndAnnAmt?.FundName);
                            str.Append(sep);
                            str.Append(Convert.ToDateTime(secAndAnnAmt?.StartDate).ToString("ddMMyyyy"));
                            str.Append(sep);
                            str.Append(Convert.ToDateTime(secAndAnnAmt?.EndDate).ToString("ddMMyyyy"));
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", SECANNUALAMT) ?? "");
                            str.Append(sep);
                            // VB Val reads the leading numeric part of AvgRate, and the result is
                            // written with four decimals.
                            str.Append(string.Format("{0:0.0000}", Microsoft.VisualBasic.Conversion.Val(secAndAnnAmt?.AvgRate)) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", SECTDSDEP) ?? "");
                            str.Append(sep);
                            // Gross total including superannuation: bal4 800000 and repaid
                            // contribution 50000 give 850000.00.
                            str.Append(string.Format("{0:0.00}", (inctotaltax + SECANNUALAMT)) ?? "");
                            str.Append(sep);
                        }
                        else
                        {
                            str.Append("N");
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                        }


                        // Salary under 17(1), perquisites and profits in lieu of salary.
                        str.Append(string.Format("{0:0.00}", form16Obj.GrossEarning) ?? "");
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", form16Obj.Perks) ?? "");
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", form16Obj.ProfitInLieu) ?? "");
                        str.Append(sep);
                        // LTA and HRA exemptions are written blank when oldRegime is "Y"; the
                        // other exemptions are always written.
                        str.Append(oldRegime == "Y" ? "" : string.Format("{0:0.00}", form16Obj.LTA_Exem) ?? "");
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", form16Obj.Gratuity_Exem) ?? "");
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", form16Obj.Pension_Exem) ?? "");
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", form16Obj.LeaveEnch_Exem) ?? "");
                        str.Append(sep);
                        str.Append(oldRegime == "Y" ? "" : string.Format("{0:0.00}", form16Obj.HRA_Exem) ?? "");
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", form16Obj.sec10_OtherExem) ?? "");
                        str.Append(sep);
                        // Total exemption leaves out LTA and HRA when oldRegime is "Y": gratuity
                        // 20000, leave encashment 30000 and LTA 10000 give 50000.00 under "Y" and
                        // 60000.00 otherwise.
                        str.Append(string.Format("{0:0.00}", ((oldRegime == "Y" ? 0 : form16Obj.LTA_Exem + form16Obj.HRA_Exem) + form16Obj.Gratuity_Exem + form16Obj.Pension_Exem + form16Obj.LeaveEnch_Exem +
                                     form16Obj.sec10_OtherExem)) ?? "");
                        str.Append(sep);
                        // Other-source income reported, then D88 as the 87A rebate.
                        str.Append(string.Format("{0:0.00}", form16Obj.IncomeReported) ?? "");
                        str.Append(sep);
                        str.Append(string.Format("{0:0.00}", form16Obj.D88) ?? "");
                        str.Append(sep);

                        // The 115BAC column and its separator are written only when oldRegime has
                        // a value, i.e. only for years 2020 to 2026.
                        if (!string.IsNullOrEmpty(oldRegime))
                        {
                            str.Append(oldRegime); //Old Regime
                            str.Append(sep);
                        }

                        // From FromYear 2023 this column carries 0.00; earlier years leave it
                        // empty.
                        if (objForm24Q.FromYear >= 2023)
                        {
                            str.Append(string.Format("{0:0.00}", 0));
                            str.Append(sep);
                        }
                        else
                        {
                            str.Append(""); //RelevantForSection
                            str.Append(sep);
                        }

                        // Seven trailing empty columns, one for the 10(14) allowance and the rest
                        // for fillers and the record hash.
                        str.Append(""); //AllowanceForSalariedIndividual
                        str.Append(sep);
                        str.Append(""); //SpecialAddAllowances
                        str.Append(sep);
                        str.Append(""); //SpecialAddAllowances
                        str.Append(sep);
                        str.Append(""); //SpecialAddAllowances
                        str.Append(sep);
                        str.Append(""); //SpecialAddAllowances
                        str.Append(sep);
                        str.Append(""); //SpecialAddAllowances
                        str.Append(sep);
                        str.Append(""); //SpecialAddAllowances
                        str.Append(sep);

                        // S16 records restart their own numbering at 1 and are written in a fixed
                        // order: 16(ia), 16(ii), 16(iii). Each starts with a line break because
                        // the previous record was left open.
                        recordCnt = 0;
                        if (form16Obj.std_ded > 0)
                        {
                            str.AppendLine();
                            lineNo++;
                            recordCnt++;
                            str.Append(lineNo);
                            str.Append(sep); //line number
                            str.Append("S16"); //Record Type
                            str.Append(sep);
                            str.Append("1"); //batchNumber
                            str.Append(sep);
                            str.Append(recordNo);
                            str.Append(sep);
                            str.Append(recordCnt);
                            str.Append(sep);
                            str.Append("16(ia)");
                            str.Append(sep);
                            // Under oldRegime "Y" the amount column is blank even though the
                            // record itself is still written.
                            str.Append(oldRegime == "Y" ? "" : string.Format("{0:0.00}", form16Obj.std_ded) ?? "");
                            str.Append(sep);
                        }

                        if (form16Obj.Ea > 0)
                        {
                            str.AppendLine();
                            lineNo++;
                            recordCnt++;
                            str.Append(lineNo);
                            str.Append(sep); //line number
                            str.Append("S16"); //Record Type
                            str.Append(sep);
                            str.Append("1"); //batchNumber
                            str.Append(sep);
                            str.Append(recordNo);
                            str.Append(sep);
                            str.Append(recordCnt);
                            str.Append(sep);
                            str.Append("16(ii)");
                            str.Append(sep);
                            str.Append(oldRegime == "Y" ? "" : string.Format("{0:0.00}", form16Obj.Ea) ?? "");
                            str.Append(sep);
                        }

                        if (form16Obj.Pt > 0)
                        {
                            str.AppendLine();
                            lineNo++;
                            recordCnt++;
                            str.Append(lineNo);
                            str.Append(sep); //line number
                            str.Append("S16"); //Record Type
                            str.Append(sep);
                            str.Append("1"); //batchNumber
                            str.Append(sep);
                            str.Append(recordNo);
                            str.Append(sep);
                            str.Append(recordCnt);
                            str.Append(sep);
                            str.Append("16(iii)");
                            str.Append(sep);
                            str.Append(oldRegime == "Y" ? "" : string.Format("{0:0.00}", form16Obj.Pt) ?? "");
                            str.Append(sep);
                        }


                        // C6A records restart their numbering at 1 for each employee and follow
                        // the SD record's S16 rows.
                        recordCnt = 0;
                        // 80CCG record; every C6A test uses >= 0, so a zero amount still produces
                        // a record. All C6A records except 80CCD(2) are skipped when oldRegime is
                        // "Y".
                        if (form16Obj.dedvi_addamt10 >= 0 && oldRegime != "Y")
                        {
                            str.AppendLine();
                            lineNo++;
                            recordCnt++;
                            str.Append(lineNo);
                            str.Append(sep); //line number
                            str.Append("C6A"); //Record Type
                            str.Append(sep);
                            str.Append("1"); //batchNumber
                            str.Append(sep);
                            str.Append(recordNo);
                            str.Append(sep);
                            str.Append(recordCnt);
                            str.Append(sep);
                            str.Append("80CCG");
                            str.Append(sep);

                            str.Append(string.Format("{0:0.00}", form16Obj.dedvi_addamt10) ?? "");
                            str.Append(sep);
                            str.Append(sep);
                            str.Append(sep);
                        }

                        // rc gathers the deductions reported together under "OTHERS".
                        double rc = form16Obj.dedvi_addamt11 +
                                    form16Obj.dedvi_addamt12 +
                                    form16Obj.dedvi_addamt13 +
                                    form16Obj.dedvi_addamt14 +
                                    form16Obj.dedvi_addamt15 +
                                    form16Obj.dedvi_addamt16 +
                                    form16Obj.dedvi_addamt17;

                        // The same capped 80C-group total as the SD column, used only in the bal5
                        // consistency check below.
                        double totalAmountC = 0;
                        if (form16Obj.bal4 < (form16Obj.DedVI_Addamt1 + form16Obj.DedVI_Addamt2 + form16Obj.DedVI_Addamt3))
                        {
                            totalAmountC = form16Obj.bal4;
                        }
                        else
                        {
                            totalAmountC = form16Obj.DedVI_Addamt1 + form16Obj.DedVI_Addamt2 + form16Obj.DedVI_Addamt3;
                        }

                        // An 80TTB amount in slot 9 is folded into rc and then set to 0 on the
                        // Form16 object itself, so the later 80TTA record writes 0.00 instead of
                        // repeating the amount.
                        if (form16Obj.dedvi_aname9 == "Ded.U/S 80TTB" && form16Obj.dedvi_addamt9 >= 0)
                        {
                            rc = rc + form16Obj.dedvi_addamt9;
                            form16Obj.dedvi_addamt9 = 0;//if TTB is included in Ded C Do not add separetly
                        }

                        // The Chapter VI-A total bal5 is compared exactly with the rebuilt sum of
                        // all deduction slots; a difference only logs a warning and the record is
                        // still written.
                        if (form16Obj.bal5 != (rc + totalAmountC + form16Obj.DedVI_Addamt4 + form16Obj.DedVI_Addamt5 + form16Obj.DedVI_Addamt6 + form16Obj.DedVI_Addamt7 + form16Obj.Dedvi_AddAmt8 + form16Obj.dedvi_addamt9 + form16Obj.dedvi_addamt10))
                        {
                            if (errstr.Length > 0)
                            {
                                errstr.Append(Environment.NewLine);
                            }

                            errstr.Append("Deduction under VI A not Matching : Emp Code :" + form16Obj.objEmployee.emp_t_code + ", Name :" + form16Obj.objEmployee.emp_name);
                        }

                        // An 80GGC amount is added to rc after the consistency check, so it is
                        // reported under OTHERS but not counted in that check; the 80G record
                        // below writes 0 in that case.
                        if (form16Obj.Dedvi_Aname8 == "Ded.U/S 80GGC" && form16Obj.Dedvi_Agramt8 > 0)
                        {
                            rc = rc + form16Obj.Dedvi_Agramt8;
                        }

                        // OTHERS record with rc in all three amount columns.
                        if (rc >= 0 && oldRegime != "Y")
                        {
                            str.AppendLine();
                            lineNo++;
                            recordCnt++;
                            str.Append(lineNo);
                            str.Append(sep); //line number
                            str.Append("C6A"); //Record Type
                            str.Append(sep);
                            str.Append("1"); //batchNumber
                            str.Append(sep);
                            str.Append(recordNo);
                            str.Append(sep);
                            str.Append(recordCnt);
                            str.Append(sep);
                            str.Append("OTHERS");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", rc) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", rc) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", rc) ?? "");
                            str.Append(sep);
                        }

                        if (form16Obj.DedVI_Addamt1 >= 0 && oldRegime != "Y")
                        {
                            str.AppendLine();
                            lineNo++;
                            recordCnt++;
                            str.Append(lineNo);
                            str.Append(sep); //line number
                            str.Append("C6A"); //Record Type
                            str.Append(sep);
                            str.Append("1"); //batchNumber
                            str.Append(sep);
                            str.Append(recordNo);
                            str.Append(sep);
                            str.Append(recordCnt);
                            str.Append(sep);
                            str.Append("80C");
                            str.Append(sep);
                            // The 80C amount is capped at gross total income, the same rule as the
                            // aggregate column.
                            str.Append(string.Format("{0:0.00}", inctotaltax < form16Obj.DedVI_Addamt1 ? inctotaltax : form16Obj.DedVI_Addamt1) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", inctotaltax < form16Obj.DedVI_Addamt1 ? inctotaltax : form16Obj.DedVI_Addamt1) ?? "");
                            str.Append(sep);
                            str.Append(sep);
                        }

                        if (form16Obj.DedVI_Addamt2 >= 0 && oldRegime != "Y")
                        {
                            str.AppendLine();
                            lineNo++;
                            recordCnt++;
                            str.Append(lineNo);
                            str.Append(sep); //line number
                            str.Append("C6A"); //Record Type
                            str.Append(sep);
                            str.Append("1"); //batchNumber
                            str.Append(sep);
                            str.Append(recordNo);
                            str.Append(sep);
                            str.Append(recordCnt);
                            str.Append(sep);
                            str.Append("80CCC");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.DedVI_Addamt2) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.DedVI_Addamt2) ?? "");
                            str.Append(sep);
                            str.Append(sep);
                        }

                        if (form16Obj.DedVI_Addamt3 >= 0 && oldRegime != "Y")
                        {
                            str.AppendLine();
                            lineNo++;
                            recordCnt++;
                            str.Append(lineNo);
                            str.Append(sep); //line number
                            str.Append("C6A"); //Record Type
                            str.Append(sep);
                            str.Append("1"); //batchNumber
                            str.Append(sep);
                            str.Append(recordNo);
                            str.Append(sep);
                            str.Append(recordCnt);
                            str.Append(sep);
                            str.Append("80CCD(1)");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.DedVI_Addamt3) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.DedVI_Addamt3) ?? "");
                            str.Append(sep);
                            str.Append(sep);
                        }

                        if (form16Obj.DedVI_Addamt4 >= 0 && oldRegime != "Y")
                        {
                            str.AppendLine();
                            lineNo++;
                            recordCnt++;
                            str.Append(lineNo);
                            str.Append(sep); //line number
                            str.Append("C6A"); //Record Type
                            str.Append(sep);
                            str.Append("1"); //batchNumber
                            str.Append(sep);
                            str.Append(recordNo);
                            str.Append(sep);
                            str.Append(recordCnt);
                            str.Append(sep);
                            str.Append("80CCD(1B)");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.DedVI_Addamt4) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.DedVI_Addamt4) ?? "");
                            str.Append(sep);
                            str.Append(sep);
                        }

                        // Unlike the other C6A records, 80CCD(2) has no regime test and is written
                        // for every employee whose amount is zero or more.
                        if (form16Obj.DedVI_Addamt5 >= 0)
                        {
                            str.AppendLine();
                            lineNo++;
                            recordCnt++;
                            str.Append(lineNo);
                            str.Append(sep); //line number
                            str.Append("C6A"); //Record Type
                            str.Append(sep);
                            str.Append("1"); //batchNumber
                            str.Append(sep);
                            str.Append(recordNo);
                            str.Append(sep);
                            str.Append(recordCnt);
                            str.Append(sep);
                            str.Append("80CCD(2)");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.DedVI_Addamt5) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.DedVI_Addamt5) ?? "");
                            str.Append(sep);
                            str.Append(sep);
                        }

                        if (form16Obj.DedVI_Addamt6 >= 0 && oldRegime != "Y")
                        {
                            str.AppendLine();
                            lineNo++;
                            recordCnt++;
                            str.Append(lineNo);
                            str.Append(sep); //line number
                            str.Append("C6A"); //Record Type
                            str.Append(sep);
                            str.Append("1"); //batchNumber
                            str.Append(sep);
                            str.Append(recordNo);
                            str.Append(sep);
                            str.Append(recordCnt);
                            str.Append(sep);
                            str.Append("80D");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.DedVI_Addamt6) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.DedVI_Addamt6) ?? "");
                            str.Append(sep);
                            str.Append(sep);
                        }

                        if (form16Obj.DedVI_Addamt7 >= 0 && oldRegime != "Y")
                        {
                            str.AppendLine();
                            lineNo++;
                            recordCnt++;
                            str.Append(lineNo);
                            str.Append(sep); //line number
                            str.Append("C6A"); //Record Type
                            str.Append(sep);
                            str.Append("1"); //batchNumber
                            str.Append(sep);
                            str.Append(recordNo);
                            str.Append(sep);
                            str.Append(recordCnt);
                            str.Append(sep);
                            str.Append("80E");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.DedVI_Addamt7) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.DedVI_Addamt7) ?? "");
                            str.Append(sep);
                            str.Append(sep);
                        }

                        // The 80G record carries the slot-8 amount only when its name is "Ded.U/S
                        // 80G"; any other slot-8 name writes 0.00.
                        if (form16Obj.Dedvi_AddAmt8 >= 0 && oldRegime != "Y")
                        {
                            str.AppendLine();
                            lineNo++;
                            recordCnt++;
                            str.Append(lineNo);
                            str.Append(sep); //line number
                            str.Append("C6A"); //Record Type
                            str.Append(sep);
                            str.Append("1"); //batchNumber
                            str.Append(sep);
                            str.Append(recordNo);
                            str.Append(sep);
                            str.Append(recordCnt);
                            str.Append(sep);
                            str.Append("80G"); //80G or 80GGC any one
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", (form16Obj.Dedvi_Aname8 == "Ded.U/S 80G" ? form16Obj.Dedvi_AddAmt8 : 0)) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", (form16Obj.Dedvi_Aname8 == "Ded.U/S 80G" ? form16Obj.Dedvi_AddAmt8 : 0)) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", (form16Obj.Dedvi_Aname8 == "Ded.U/S 80G" ? form16Obj.Dedvi_AddAmt8 : 0)) ?? "");
                            str.Append(sep);
                        }

                        // The 80TTA record reads slot 9 after any 80TTB fold above, so it shows
                        // 0.00 when slot 9 held 80TTB.
                        if (form16Obj.dedvi_addamt9 >= 0 && oldRegime != "Y")
                        {
                            str.AppendLine();
                            lineNo++;
                            recordCnt++;
                            str.Append(lineNo);
                            str.Append(sep); //line number
                            str.Append("C6A"); //Record Type
                            str.Append(sep);
                            str.Append("1"); //batchNumber
                            str.Append(sep);
                            str.Append(recordNo);
                            str.Append(sep);
                            str.Append(recordCnt);
                            str.Append(sep);
                            str.Append("80TTA");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.dedvi_addamt9) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.dedvi_addamt9) ?? "");
                            str.Append(sep);
                            str.Append(string.Format("{0:0.00}", form16Obj.dedvi_addamt9) ?? "");
                            str.Append(sep);
                        }

                        // Employees are separated by a line break, with none after the last one.
                        if (recordNo < form16.Count)
                        {
                            str.AppendLine();
                        }
                    }
                }

                //Check if Directory exist
                if (!System.IO.Directory.Exists(filePath)) System.IO.Directory.CreateDirectory(filePath);
                // The output folder is created when absent, and any earlier file with the same
                // name is deleted before the new one is written.
                if (System.IO.File.Exists(filePath + fileName)) System.IO.File.Delete(filePath + fileName);
                // StreamWriter with only a path writes UTF-8 text and replaces the file's
                // contents.
                using (System.IO.StreamWriter file = new System.IO.StreamWriter(filePath + fileName))
                {
                    file.Write(str.ToString());
                }

                // An old error log is deleted even when there are no new warnings, so a log file
                // present afterwards always belongs to this run.
                if (System.IO.File.Exists(filePath + ErrorLogfileName)) System.IO.File.Delete(filePath + ErrorLogfileName);
                if (errstr.Length > 0)
                {
                    using (System.IO.StreamWriter file = new System.IO.StreamWriter(filePath + ErrorLogfileName))
                    {
                        file.Write(errstr.ToString());
                    }

                    // WarnMsg is set only when warnings were logged; the return value stays true.
                    WarnMsg = "Some details missing, please view the error log file.";
                }

                // Reaching here means the return file was written, whether or not warnings were
                // logged.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged with this type and turned into a false result; ErrMsg is
                // not changed on this path.
                Type thisType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot Generate24Q e-TDS.", ex, thisType,
                    SylaTec.ExceptionHandler.ExceptionType.ExceptionTypeApplication);
                return false;
            }
        }
    }
}
