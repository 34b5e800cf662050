/*
 * Generate24Q builds a quarterly salary TDS return as one delimited text file, plus a separate log
 * of data problems, for the company and quarter held in a Form24Q object. It first loads the
 * company, the chosen signatory, the quarter's challans with their deductee rows, the whole year's
 * Form 16 records and a few setup values. It then appends records in a fixed order into one
 * StringBuilder: a file header (FH), a batch header (BH), one challan record (CD) per challan
 * followed by its deductee records (DD), and, in quarter 4 only, one salary record (SD) per Form
 * 16 record followed by its S16 and C6A rows. A running line counter numbers every record, and the
 * counts written in the headers have to agree with the records written later. Fields are separated
 * by "^", or by "," with a label row before each group when Extension is "csv", and problems found
 * on the way go into a second builder that becomes the error log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DraroTro.BLL;
using DraroTro.BLL.EmployeeInfo;
using DraroTro.BO;
using DraroTro.BO.EmployeeInfo;
using DraroTro.BO.Tax;
using SylaTec;

namespace DaldeNix.BLL.Tax
{
    public partial class Form24QManager
    {
        /// <summary>
        /// Writes the return for objForm24Q to filePath + fileName and any data problems to
        /// filePath + ErrorLogfileName, creating the folder when it is missing. The result is false
        /// only when deductor type A has an empty PAO code; ErrMsg then explains why and no file or
        /// folder is touched. Otherwise the result is true, and WarnMsg is set only when the error
        /// log was written. In every other case both ref strings keep the values the caller passed,
        /// and exceptions reach the caller.
        /// </summary>
        public bool Generate24Q(Form24Q objForm24Q, string filePath, string fileName, string ErrorLogfileName, ref string ErrMsg, ref string WarnMsg)
        {
            // The catch below only rethrows with throw;, which keeps the original stack trace. A
            // failed load, a null record or an I/O error therefore ends generation and reaches the
            // caller unchanged.
            try
            {
                // sr_no is the running line number shared by every record in the file. FH takes 1
                // and BH takes 2, and each CD, DD, SD, S16 and C6A record increments it before
                // writing, so numbering stays consecutive across the whole file. The csv label
                // rows are not counted.
                int sr_no = 0;
                // sSeperator holds the text written into the FH column for the return preparation
                // utility name. des is the field delimiter, and every field, the last one
                // included, is followed by it, so each record line ends with a delimiter.
                string sSeperator = Convert.ToString("SpinePayroll"), des = "^";
                // Choosing csv changes three things further down. The delimiter becomes a comma,
                // commas in five company address fields become spaces, and a label row is written
                // before each group of records. Any other extension keeps the caret and writes no
                // label rows.
                if (objForm24Q.Extension == "csv") { des = ",";}
                // The deductor type decides which batch header columns are filled. State name is
                // written for S, E, H and N, the ministry columns for A, S, D, E, G, H, L and N,
                // and the PAO code check applies to A.
                string sDeductorType = objForm24Q.DeductorType;
                string sMinitryType = objForm24Q.MinistryType;
                string sMinitryOtherType = objForm24Q.MinistryOtherType;

                var objFilter = new StandardFilters();
                objFilter.CurrentEmpFilter = false;
                objFilter.CompId = Convert.ToString(objForm24Q.CompId);
                // iPeriod joins the two years as digits. For example, FromYear 2024 and ToYear
                // 2025 give 20242025, which is passed as a double to load the challans of the
                // quarter.
                int iPeriod = Convert.ToInt32(objForm24Q.FromYear + "" + objForm24Q.ToYear);
                // iAssYear keeps only the last two digits of ToYear, so 2024 and 2025 give 202425.
                // It selects which tax regime flag orders the Form 16 list, is written as the tax
                // year in the batch header, and switches the minor head and section code columns.
                int iAssYear = Convert.ToInt32(objForm24Q.FromYear + "" + objForm24Q.ToYear.ToString().Substring(2, 2));

                var objCompDB = new CompanyManager(objSpineUserIdentity);
                var objComp = objCompDB.GetItem(objForm24Q.CompId);
                // With comma delimiters, a comma inside an address would split one field into two
                // and shift every later column. Commas in these five company address fields are
                // therefore replaced by spaces, and the null-conditional calls leave null fields
                // null.
                if (des==","&& objComp!=null)
                {
                    objComp.T_FlatNo = objComp.T_FlatNo?.Replace(","," ");
                    objComp.T_Building = objComp.T_Building?.Replace(",", " ");
                    objComp.T_Address = objComp.T_Address?.Replace(",", " ");
                    objComp.T_Area = objComp.T_Area?.Replace(",", " ");
                    objComp.T_Road = objComp.T_Road?.Replace(",", " ");
                }

                var objResDB = new SignatureManager(objSpineUserIdentity);
                // objPayee is the signatory chosen in objForm24Q. It supplies the responsible
                // person's name, designation, contact details and PAN to the batch header, and its
                // Branch fills the column after the deductor name.
                var objPayee = objResDB.GetItem(objForm24Q.SignId);

                var objTdsDB = new TDSChallanEntryManager(objSpineUserIdentity);
                // These are the challans of the chosen quarter only. A null result sends
                // generation to the nil challan branch, which writes one CD record with zero
                // amounts. An empty but non-null list writes a challan count of 0 and no CD
                // record.
                var challan16 = objTdsDB.GetList(Convert.ToDouble(iPeriod), objForm24Q.CompId, Convert.ToByte(objForm24Q.quarter));

                var objTaxDB = new TaxProjectionManager(objSpineUserIdentity);

                var obj16DB = new Form16Manager(objSpineUserIdentity);

                // Unlike the challans, the Form 16 records cover the whole financial year, from
                // the start of month 4 of FromYear to the last date of month 3 of ToYear. They
                // feed the batch header salary totals and the SD records, and both are used only
                // in quarter 4.
                var form16 = obj16DB.GetList(objFilter, CommonFunctions.GetStartDateOfMonth(CommonFunctions.MonthYear(objForm24Q.FromYear, 4)), CommonFunctions.GetLastDateOfMonth(CommonFunctions.MonthYear(objForm24Q.ToYear, 3)), null);

                // For a known assessment year the list is ordered by that year's tax regime flag.
                // LINQ OrderBy is stable, so employees with the same flag keep the order GetList
                // returned, and other years keep the original order. SD records are numbered in
                // this order, so changing it renumbers them.
                if (iAssYear == 202021 && form16 != null) {form16 = form16.OrderBy(x => x.objEmployee.Taxregime_2021).ToList();}
                else if (iAssYear == 202122 && form16 != null) {form16 = form16.OrderBy(x => x.objEmployee.Taxregime_2122).ToList();}
                else if (iAssYear == 202223 && form16 != null) { form16 = form16.OrderBy(x => x.objEmployee.Taxregime_2223).ToList();}
                else if (iAssYear == 202324 && form16 != null) { form16 = form16.OrderBy(x => x.objEmployee.Taxregime_2324).ToList();}
                else if (iAssYear == 202425 && form16 != null) { form16 = form16.OrderBy(x => x.objEmployee.Taxregime_2425).ToList();}
                else if (iAssYear == 202526 && form16 != null) { form16 = form16.OrderBy(x => x.objEmployee.Taxregime_2526).ToList();}
                else if (iAssYear == 202627 && form16 != null) { form16 = form16.OrderBy(x => x.objEmployee.Taxregime_2627).ToList(); }

                var objAppDB = new AppSetUpManager(objSpineUserIdentity);
                // The Form16 setup list is read once here. IncPrevSalForm24Q, PrevJob and
                // Form16Date are all looked up in it below.
                var lstApp = objAppDB.GetList("Form16", false);

                var objPrevSal = new PreviousJobSalaryManager(objSpineUserIdentity);
                // Previous-job salary and superannuation rows are loaded once for all employees.
                // Inside the salary loop they are matched per employee and year.
                var lstPrevSal = objPrevSal.GetList();

                var objSup16DB = new SuperAnnuationManager(objSpineUserIdentity);
                var lstSuper16 = objSup16DB.GetList();

                int iPrevFlag = 0;
                // TryParse leaves 0 when the setup value is missing or is not a whole number.
                int.TryParse(AppSetUpManager.GetSetupValue(lstApp, "IncPrevSalForm24Q"), out iPrevFlag);
                int iPrevProfTax = 0;
                // PrevJob set to 1 makes the salary loop zero each employee's previous salary and
                // previous TDS. It also computes net tax from Tax, SurCharge and Cess instead of
                // the WithPrev amounts. Any other value, or none, keeps the previous-employer
                // figures.
                int.TryParse(AppSetUpManager.GetSetupValue(lstApp, "PrevJob"), out iPrevProfTax);

                List<Form16D> lstForm16D = null;
                // lstForm16D stays null when there are no challans. It is read only inside the
                // challan loop, which runs only when challan16 is not null.
                if (challan16 != null)
                {
                    List<int> lstCh0 = challan16.Select(a => a.sr_no).ToList();
                    // One call fetches the deductee rows for all challans. The loop below splits
                    // them per challan by matching form16b_sr_no to the challan's sr_no.
                    lstForm16D = objTdsDB.GetList16D(lstCh0);
                }

                StringBuilder sb = new StringBuilder();
                StringBuilder sb1 = new StringBuilder(); //to store errors during generation
                // lst is replaced by a fresh list before each record group. Each group's variable
                // (line1, line2, emp1, line4, empty) refers to that group's own list of column
                // labels.
                List<string> lst = new List<string>();
                lst.Add("Line Number");
                lst.Add("Record Type");
                lst.Add("File Type");
                lst.Add("Upload Type");
                lst.Add("File Creation Date");
                lst.Add("File Sequence No.");
                lst.Add("Uploader Type");
                lst.Add("TAN of Employer");
                lst.Add("Total No.of Batches");
                lst.Add("Name of Return Preparation Utility");
                lst.Add("Record Hash(Not applicable)");
                lst.Add("FVU Version(Not applicable)");
                lst.Add("File Hash(Not applicable)");
                lst.Add("Sam Version(Not applicable)");
                lst.Add("SAM Hash(Not applicable)");
                lst.Add("SCM Version(Not applicable)");
                lst.Add("SCM Hash(Not applicable)");
                lst.Add("Consolidated file hash");
                var line1 = lst;
                // Label rows are written only in csv mode. They end with their own line break and
                // take no line number, so caret files carry data records only.
                if (des == ",")
                { foreach (var item in line1) { sb.Append(item); sb.Append(des); } sb.AppendLine(""); }

                // In the file header, the fixed codes follow the line1 labels in order. File
                // sequence and total batches are both written as 1, matching the single BH record
                // whose batch number is always 1. The hash and version columns stay empty.
                sr_no = sr_no + 1;
                sb.Append(sr_no);
                sb.Append(des);
                sb.Append("FH");
                sb.Append(des);
                sb.Append("SL1");
                sb.Append(des);
                sb.Append("R");
                sb.Append(des);
                // The creation date is the machine's local date at generation time, written as
                // ddMMyyyy.
                sb.Append(DateTime.Now.ToString("ddMMyyyy"));
                sb.Append(des);
                sb.Append("1");
                sb.Append(des);
                sb.Append("D");
                sb.Append(des);
                // The TAN comes from the company record, and the same value is repeated in BH.
                sb.Append(objComp.tan_no);
                sb.Append(des);
                sb.Append("1");
                sb.Append(des);
                sb.Append(sSeperator);
                sb.Append(des);
                sb.Append("");//RecordHash
                sb.Append(des);
                sb.Append("");//version
                sb.Append(des);
                sb.Append("");//FileHash
                sb.Append(des);
                sb.Append("");//version
                sb.Append(des);
                sb.Append("");//SAMHash
                sb.Append(des);
                sb.Append(""); //version
                sb.Append(des);
                sb.Append(""); //SCM Hash
                sb.Append(des);
                sb.Append(""); //Sum of all prev file hash's
                // FH closes its own line here, and BH does the same. Every record from CD onward
                // leaves its line open for the next writer to close.
                sb.AppendLine("");

                lst = new List<string>();
                lst.Add("Line Number");
                lst.Add("Record Type");
                lst.Add("Batch Number");
                lst.Add("Count of Challan/transfer voucher Records");
                lst.Add("Form Number");
                lst.Add("Transaction Type   (Not applicable)");
                lst.Add("Batch Updation Indicator  (Not applicable)");
                lst.Add("Original Token Number (Token Number of Regular statement) - (Not applicable) of the statement");
                lst.Add("Token no. of previous regular statement (Form no. 138).");
                lst.Add("Token Number of the statement submitted -(Not applicable)");
                lst.Add("Token Number date - (Not applicable)");
                lst.Add("Last TAN of Deductor/Deductor ( Used for Verification)  (Not applicable)");
                lst.Add("TAN of Employer");
                lst.Add(" Receipt number(eight digit) provided by TIN");
                lst.Add("PAN of Deductor");
                lst.Add("Assessment Yr");
                lst.Add("Tax Year");
                lst.Add("Period");
                lst.Add("Name of  Deductor");
                lst.Add("Deductor Address 6 (Country/Region) ");
                lst.Add("Deductor Address1 (Flat/Door/Block number)");
                lst.Add("Deductor Address2 (Post Office)");
                lst.Add("Deductor Address3 (Road/Street/Block/Sector)");
                lst.Add("Deductor Address4 (Area/locality)");
                lst.Add("Deductor Address5 (District)");
                lst.Add("Deductor's Address - State");
                lst.Add("Deductor's Address - Pincode");
                lst.Add("Deductor Email ID");
                lst.Add("Deductor Contact Country Code");
                lst.Add("Deductor Contact Number");
                lst.Add("Filler 1");
                lst.Add("Deductor Type");
                lst.Add("Name of Person responsible for Deduction ");
                lst.Add("Designation of the Person responsible for Deduction ");
                lst.Add("Responsible Person's Address1 (Flat/Door/Block number)");
                lst.Add("Responsible Person's Address2 (Post Office)");
                lst.Add("Responsible Person's Address3 (Road/Street/Block/Sector)");
                lst.Add("Responsible Person's Address4 (Area/locality)");
                lst.Add("Responsible Person's Address5 (District)");
                lst.Add("Responsible Person's State");
                lst.Add("Responsible Person's PIN");
                lst.Add("Responsible Person's Email ID -1");
                lst.Add("Responsible Persons country region ");
                lst.Add("Responsible Person Contact Country/Region");
                lst.Add("Responsible Person Contact Number");
                lst.Add("Filler 3");
                lst.Add("Batch Total of - Total of Deposit Amount as per Challan");
                lst.Add("Unmatched challan count");
                lst.Add("Count of Salary Details Records");
                lst.Add("Batch Total of - Gross Total Income as per Salary Detail");
                lst.Add("Filler 4");
                lst.Add("Whether regular statement for Form 138 filed for earlier period");
                lst.Add("Last Deductor Type");
                lst.Add("State Name");
                lst.Add("Filler 5");
                lst.Add("Filler 6");
                lst.Add("Ministry Name");
                lst.Add("Ministry Name Other");
                lst.Add("PAN of Responsible Person");
                lst.Add("Filler 7");
                lst.Add("Filler 8");
                lst.Add("Filler 9");
                lst.Add("Filler 10");
                lst.Add("Filler 11");
                lst.Add("Filler 12");
                lst.Add("Filler 13");
                lst.Add("Filler 14");
                lst.Add("Account Office Identification Number (AIN) of PAO/ TO/ CDDO");
                lst.Add("Goods and Service Tax Number (GSTN)");
                lst.Add("Count of Section 194P Details  Records");
                lst.Add("Batch Total of - Gross Total Income as per Section 194P Detail Records");
                lst.Add("Record Hash  (Not applicable)");
                var line2 = lst;
                if (des == ",")
                { foreach (var item in line2) { sb.Append(item); sb.Append(des); } sb.AppendLine(""); }

                // The batch header starts with record type BH and batch number 1, then the challan
                // count.
                sr_no = sr_no + 1;
                sb.Append(sr_no);
                sb.Append(des);
                sb.Append("BH");
                sb.Append(des);
                sb.Append("1");
                sb.Append(des);
                // This count must equal the CD records written below. It is challan16.Count when
                // challans exist, or 1 for the single nil challan record written when the list is
                // null.
                if (challan16 != null) { sb.Append(challan16.Count); sb.Append(des); }//TOTAL NO OF CHALLANS. 
                else { sb.Append("1"); sb.Append(des); }
                sb.Append("138");// Form no
                sb.Append(des);
                sb.Append("");
                sb.Append(des);
                sb.Append("");
                sb.Append(des);
                sb.Append("");
                sb.Append(des);
                // PreviousAckNo from the caller fills the column labelled as the token number of
                // the previous regular statement. It is written as given, and is empty when null.
                sb.Append(objForm24Q.PreviousAckNo);//Previous Token no = previous file generated
                sb.Append(des);
                sb.Append("");
                sb.Append(des);
                sb.Append("");
                sb.Append(des);
                sb.Append("");
                sb.Append(des);
                sb.Append(objComp.tan_no);
                sb.Append(des);
                sb.Append("");
                sb.Append(des);
                // A missing TAN or PAN does not stop generation. Empty values are written and a
                // note is added to the error log further on.
                sb.Append(objComp.pan_no);
                sb.Append(des);
                // dum is ToYear followed by the last two digits of ToYear + 1, so ToYear 2025
                // gives 202526. It goes under the assessment year label, and iAssYear (202425 for
                // 2024 to 2025) follows under the tax year label.
                string dum = string.Format("{0}{1}", objForm24Q.ToYear, (objForm24Q.ToYear + 1).ToString().Substring(2));
                sb.Append(dum);
                sb.Append(des);
                sb.Append(iAssYear);
                sb.Append(des);
                // The period column is Q plus the quarter number, for example Q3.
                sb.Append(string.Format("Q{0}", objForm24Q.quarter));
                sb.Append(des);
                sb.Append(objComp.com_name);
                sb.Append(des);
                sb.Append(objPayee.Branch);
                sb.Append(des);
                // Each company address part is cut to its first 25 characters, so a 30-character
                // flat number keeps its first 25. The ?? "" only guards the Length check. A null
                // field takes the else branch, where appending a null string adds nothing, so the
                // column stays empty.
                if ((objComp.T_FlatNo??"").Length >= 25)
                {
                    sb.Append(objComp.T_FlatNo.Substring(0, 25));
                    sb.Append(des);
                }
                else
                {
                    sb.Append(objComp.T_FlatNo);
                    sb.Append(des);
                }
                if ((objComp.T_Building??"").Length >= 25)
                {
                    sb.Append(objComp.T_Building.Substring(0, 25));
                    sb.Append(des);
                }
                else
                {
                    sb.Append(objComp.T_Building);
                    sb.Append(des);
                }
                if ((objComp.T_Road??"").Length >= 25)
                {
                    sb.Append(objComp.T_Road.Substring(0, 25));
                    sb.Append(des);
                }
                else
                {
                    sb.Append(objComp.T_Road);
                    sb.Append(des);
                }
                if ((objComp.T_Area ?? "").Length >= 25)
                {
                    sb.Append(objComp.T_Area.Substring(0, 25));
                    sb.Append(des);
                }
                else
                {
                    sb.Append(objComp.T_Area);
                    sb.Append(des);
                }
                if ((objComp.T_City ?? "").Length >= 25)
                {
                    sb.Append(objComp.T_City.Substring(0, 25));
                    sb.Append(des);
                }
                else
                {
                    sb.Append(objComp.T_City);
                    sb.Append(des);
                }
                // The state comes from objForm24Q, not from the company record, and is written as
                // given.
                sb.Append(objForm24Q.State);
                sb.Append(des);
                // The PIN is limited to 6 characters, email to 75, STD code to 5 and phone to 10.
                // Shorter values pass through unchanged, and a null value gives an empty column.
                if (objComp.T_Pin != null && objComp.T_Pin.Length >= 6)
                {
                    sb.Append(objComp.T_Pin.Substring(0, 6));
                    sb.Append(des);
                }
                else
                {
                    sb.Append(objComp.T_Pin);
                    sb.Append(des);
                }
                if (objComp.email != null && objComp.email.Length >= 75)//email length maximum 75
                {
                    sb.Append(objComp.email.Substring(0, 75));
                    sb.Append(des);
                }
                else
                {
                    sb.Append(objComp.email);
                    sb.Append(des);
                }
                if (objComp.stdcode != null && objComp.stdcode.Length >= 5)
                {
                    sb.Append(objComp.stdcode.Substring(0, 5));
                    sb.Append(des);
                }
                else
                {
                    sb.Append(objComp.stdcode);
                    sb.Append(des);
                }
                if (objComp.phone != null && objComp.phone.Length >= 10)
                {
                    sb.Append(objComp.phone.Substring(0, 10));
                    sb.Append(des);
                }
                else
                {
                    sb.Append(objComp.phone);
                    sb.Append(des);
                }
                // An extra delimiter leaves Filler 1 empty before the deductor type.
                sb.Append(des);
                sb.Append(objForm24Q.DeductorType);
                sb.Append(des);
                // This is the first entry in sb1, so it needs no leading line break. Later entries
                // prepend Environment.NewLine only when sb1 already has text, which gives one
                // message per line.
                if (string.IsNullOrEmpty(objComp.tan_no) || string.IsNullOrEmpty(objComp.pan_no)) { sb1.Append("PAN / TAN of Company not entered."); }
                // When RD_PayingIsEmployer is "Y", the responsible person's name and designation
                // come from the signatory's Autho fields but the address comes from the company,
                // with the same 25-character limits. Any other value takes name, designation and
                // address from the signatory's own fields. In both cases the state comes from
                // objForm24Q.
                if (objForm24Q.RD_PayingIsEmployer == "Y")
                {
                    // The name is limited to 75 characters and the designation to 20.
                    if ((objPayee.AuthoName ?? "").Length >= 75)
                    {
                        sb.Append(objPayee.AuthoName.Substring(0, 75));
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(objPayee.AuthoName);
                        sb.Append(des);
                    }
                    if ((objPayee.AuthoDesig ?? "").Length >= 20)
                    {
                        sb.Append(objPayee.AuthoDesig.Substring(0, 20));
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(objPayee.AuthoDesig);
                        sb.Append(des);
                    }
                    if ((objComp.T_FlatNo ?? "").Length >= 25)
                    {
                        sb.Append(objComp.T_FlatNo.Substring(0, 25));
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(objComp.T_FlatNo);
                        sb.Append(des);
                    }
                    if ((objComp.T_Building ?? "").Length >= 25)
                    {
                        sb.Append(objComp.T_Building.Substring(0, 25));
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(objComp.T_Building);
                        sb.Append(des);
                    }
                    if ((objComp.T_Road ?? "").Length >= 25)
                    {
                        sb.Append(objComp.T_Road.Substring(0, 25));
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(objComp.T_Road);
                        sb.Append(des);
                    }
                    if ((objComp.T_Area ?? "").Length >= 25)
                    {
                        sb.Append(objComp.T_Area.Substring(0, 25));
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(objComp.T_Area);
                        sb.Append(des);
                    }
                    if ((objComp.T_City ?? "").Length >= 25)
                    {
                        sb.Append(objComp.T_City.Substring(0, 25));
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(objComp.T_City);
                        sb.Append(des);
                    }
                    sb.Append(objForm24Q.State);
                    sb.Append(des);
                    if (objComp.T_Pin != null && objComp.T_Pin.Length >= 6)
                    {
                        sb.Append(objComp.T_Pin.Substring(0, 6));
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(objComp.T_Pin);
                        sb.Append(des);
                    }
                }
                else //populate details from authorised signatory.
                {
                    // On the signatory path, SignName is cut to 75 characters, SignDesig to 20 and
                    // each address part to 25. The PIN check uses IsNullOrWhiteSpace, so a
                    // blank-only PIN is written unchanged.
                    if ((objPayee.SignName ?? "").Length >= 75)
                    {
                        sb.Append(objPayee.SignName.Substring(0, 75));
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(objPayee.SignName);
                        sb.Append(des);
                    }
                    if ((objPayee.SignDesig ?? "").Length >= 20)
                    {
                        sb.Append(objPayee.SignDesig.Substring(0, 20));
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(objPayee.SignDesig);
                        sb.Append(des);
                    }
                    if ((objPayee.FlatNo ?? "").Length >= 25)
                    {
                        sb.Append(objPayee.FlatNo.Substring(0, 25));
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(objPayee.FlatNo);
                        sb.Append(des);
                    }
                    if ((objPayee.Building??"").Length >= 25)
                    {
                        sb.Append(objPayee.Building.Substring(0, 25));
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(objPayee.Building);
                        sb.Append(des);
                    }
                    if ((objPayee.Road??"").Length >= 25)
                    {
                        sb.Append(objPayee.Road.Substring(0, 25));
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(objPayee.Road);
                        sb.Append(des);
                    }
                    if ((objPayee.Area ?? "").Length >= 25)
                    {
                        sb.Append(objPayee.Area.Substring(0, 25));
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(objPayee.Area);
                        sb.Append(des);
                    }
                    if ((objPayee.City ?? "").Length >= 25)
                    {
                        sb.Append(objPayee.City.Substring(0, 25));
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(objPayee.City);
                        sb.Append(des);
                    }
                    sb.Append(objForm24Q.State);
                    sb.Append(des);
                    if (!string.IsNullOrWhiteSpace(objPayee.Pincode) && objPayee.Pincode.Length >= 6)
                    {
                        sb.Append(objPayee.Pincode.Substring(0, 6));
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(objPayee.Pincode);
                        sb.Append(des);
                    }

                }
                // From here both paths share the signatory's email (75 characters), a fixed
                // country of India, the STD code (5) and the phone (10).
                if (!string.IsNullOrWhiteSpace(objPayee.Email) && objPayee.Email.Length >= 75)
                {
                    sb.Append(objPayee.Email.Substring(0, 75));
                    sb.Append(des);
                }
                else
                {
                    sb.Append(objPayee.Email);
                    sb.Append(des);
                }
                sb.Append("India");
                sb.Append(des);
                if (!string.IsNullOrWhiteSpace(objPayee.STDCode) && objPayee.STDCode.Length >= 5)
                {
                    sb.Append(objPayee.STDCode.Substring(0, 5));
                    sb.Append(des);
                }
                else
                {
                    sb.Append(objPayee.STDCode);
                    sb.Append(des);
                }
                // A phone of exactly 10 characters is written whole, as with the other fields.
                // Longer values keep their first 10 characters.
                if (!string.IsNullOrWhiteSpace(objPayee.Phone) && objPayee.Phone.Length > 10)
                {
                    sb.Append(objPayee.Phone.Substring(0, 10));
                    sb.Append(des);
                }
                else
                {
                    sb.Append(objPayee.Phone);
                    sb.Append(des);
                }
                // Filler 3 is left empty.
                sb.Append(des);
                double dTdsAmount = 0.0;
                // The total deposit is the raw sum, over all challans, of tax, surcharge, cess,
                // higher cess, interest, others and late fee, formatted to two decimals. For
                // example, two challans totalling 1000.40 and 500.10 give 1500.50. Unlike the
                // per-challan CD amounts, no rounding is applied here.
                if (challan16 != null) { dTdsAmount = challan16.Sum(a => a.amt) + challan16.Sum(b => b.SurCharge) + challan16.Sum(c => c.Cess) + challan16.Sum(d => d.HCess) + challan16.Sum(e => e.Interest) + challan16.Sum(f => f.Others) + challan16.Sum(f => f.latefilefee); }
                sb.Append(string.Format("{0:0.00}", dTdsAmount));
                sb.Append(des);
                // The unmatched challan count is left empty.
                sb.Append(des);
                // Only quarter 4 reports salary details. The count is the number of Form 16
                // records and the total is the sum of their bal4. Both must match the SD records
                // written later, which loop over the same list under the same quarter 4 condition.
                if (objForm24Q.quarter == 4)
                {
                    int iCount = 0;
                    double dAmount = 0.0;
                    if (form16 != null && form16.Count > 0)
                    {
                        dAmount = form16.Sum(a => a.bal4);
                        iCount = form16.Count();
                    }
                    sb.Append(iCount);
                    sb.Append(des);
                    sb.Append(string.Format("{0:0.00}", dAmount)??"");
                    sb.Append(des);
                }
                else { sb.Append("0"); sb.Append(des); sb.Append(des); }
                sb.Append(des);
                // After Filler 4, RD_PreviousAck answers whether an earlier regular statement was
                // filed. The last deductor type column after it stays empty.
                sb.Append(objForm24Q.RD_PreviousAck);
                sb.Append(des);//Earlier statement filed 
                sb.Append(des);
                // The state name is repeated in the State Name column only for deductor types S,
                // E, H and N; all other types leave it empty.
                if (sDeductorType == "S" || sDeductorType == "E" || sDeductorType == "H" || sDeductorType == "N") //CHANGED ON 30TH APRIL 2021 : NEW DEDUCT TYPE NEEDED AS WELL FOR NON GOVERNMENT
                {
                    sb.Append(objForm24Q.State);
                    sb.Append(des);
                }
                else { sb.Append(des); }
                // Deductor type A needs a PAO code. With an empty one, generation stops here
                // before any file or directory is touched, so an earlier output file keeps its
                // content.
                if (sDeductorType == "A" && objComp.PAOCode == "")
                {
                    ErrMsg = "PAO Code is mandatory for Deductor type central govt (A). Please update the Company Master.";
                    return false;
                }
                sb.Append(des); //PAO Code
                sb.Append(des);
                // The ministry name goes out only for these eight deductor types; any other type
                // leaves the column empty.
                if (sDeductorType == "A" || sDeductorType == "S" || sDeductorType == "D" || sDeductorType == "E" || sDeductorType == "G" || sDeductorType == "H" || sDeductorType == "L" || sDeductorType == "N") //CHANGED ON 30TH APRIL 2021 : NEW DEDUCT TYPE NEEDED AS WELL FOR NON GOVERNMENT
                {
                    sb.Append(sMinitryType);
                    sb.Append(des);
                }
                else { sb.Append(des); }
                if (sDeductorType == "A" || sDeductorType == "S" || sDeductorType == "D" || sDeductorType == "E" || sDeductorType == "G" || sDeductorType == "H" || sDeductorType == "L" || sDeductorType == "N") //CHANGED ON 30TH APRIL 2021 : NEW DEDUCT TYPE NEEDED AS WELL FOR NON GOVERNMENT
                {
                    // The free-text other ministry name is used only when the ministry type is
                    // "99"; otherwise the column is empty.
                    if (sMinitryType == "99")
                    {
                        sb.Append(sMinitryOtherType);
                        sb.Append(des);
                    }
                    else
                    {
                        sb.Append(des);
                    }
                }
                else { sb.Append(des); }
                sb.Append(objPayee.PanNo);
                sb.Append(des);
                // A missing signatory PAN is logged but does not stop generation, and the column
                // is written empty.
                if (string.IsNullOrEmpty(objPayee.PanNo))
                {
                    if (sb1.Length > 0) { sb1.Append(Environment.NewLine); }
                    sb1.Append("Pan no for Signature is not available.");
                }
                // These are nine empty columns, Filler 7 to Filler 14 and the AIN column, and GSTN
                // follows them.
                sb.Append(des);
                sb.Append(des);
                sb.Append(des);
                sb.Append(des);
                sb.Append(des);
                sb.Append(des);
                sb.Append(des);
                sb.Append(des);
                sb.Append(des);
                sb.Append(objComp.Gstn);
                sb.Append(des);
                // The 194P count and total are written as 0 and 0.00 in quarter 4, and as empty
                // columns in other quarters.
                if (objForm24Q.quarter == 4) { sb.Append(0); } else { sb.Append(""); }// Count of 194P records
                sb.Append(des);
                if (objForm24Q.quarter == 4) { sb.Append(string.Format("{0:0.00}", 0) ?? ""); } else { sb.Append(""); }// Sum of 194P records
                sb.Append(des);
                // BH closes its own line. From here on, each record leaves its line open.
                sb.AppendLine("");

                lst = new List<string>();
                lst.Add("Line Number");
                lst.Add("Record Type");
                lst.Add("Batch Number");
                lst.Add("Challan-Detail Record Number (Sl no. of the form)");
                lst.Add("Count of Employee/Deductee / Party Records");
                lst.Add("NIL Challan Indicator");
                lst.Add("Challan Updation Indicator  (Not applicable)");
                lst.Add("Total tax Deducted");
                lst.Add("Total Interest");
                lst.Add("Total fee");
                lst.Add("Total Penalty");
                lst.Add("Total of Deposit Amount as per Challan/Total Amount adjusted through Book Adjustment (Total of values in B+C+D+E)");
                lst.Add("Mode of payment of tax (by way of challan/by way of book adjustment)");
                lst.Add("Last BSR Code/ Form 24G Receipt Number ( Used for Verification) (Not applicable)");
                lst.Add("BSR Code/ Form 24G Receipt Number");
                lst.Add("Last Bank Challan No/DDO Serial Number ( Used for Verification) (Not applicable)");
                lst.Add("Bank Challan No/DDO Serial Number");
                lst.Add("Last Date of 'Bank Challan No / DDO Serial Number' ( Used for Verification) (Not applicable)");
                lst.Add("Date of 'Bank Challan / Transfer Voucher' (DDMMYYYY)");
                lst.Add("Last Total of Deposit Amount as per Challan ( Used for Verification) (Not applicable)");
                lst.Add("Total Tax Deposited Amount as per Employee/Deductee annexure  (Total Sum of column no.L) for the specified challan");
                lst.Add("Total Tax Deducted Amount as per Employee/Deductee annexure (Total sum of Column no. J) for the specified challan");
                lst.Add("Minor Head of Challan");
                lst.Add("Interest Allocation");
                lst.Add("Others Allocation");
                lst.Add("Filler 3");
                lst.Add("Filler 4");
                lst.Add("Filler 5");
                lst.Add("Filler 6");
                lst.Add("Record Hash  (Not applicable)");
                var emp1 = lst;
                if (des == ",")
                { foreach (var item in emp1) { sb.Append(item); sb.Append(des); } sb.AppendLine(""); }

                // iChallan numbers the challans 1, 2, 3 within the batch. The CD record shows it
                // as its serial, and each DD record repeats it to point back to its challan.
                int iChallan = 0;
                if (challan16 != null)
                {
                    foreach (var form16_1 in challan16)
                    {
                        sr_no = sr_no + 1;
                        iChallan++;
                        // These are the deductee rows that belong to this challan, matched on
                        // form16b_sr_no.
                        var step1 = lstForm16D.Where(a => a.form16b_sr_no == form16_1.sr_no).ToList();
                        // Each component is passed through CommonFunctions.RoundOff after 0.49 is
                        // added, and the totals are built from those rounded parts. They can
                        // therefore differ from the raw total deposit written in BH.
                        double dTaxAmt = CommonFunctions.RoundOff(form16_1.amt + 0.49);
                        double dSurchargeAmt = CommonFunctions.RoundOff(form16_1.SurCharge + 0.49);
                        double dCessAmt = CommonFunctions.RoundOff(form16_1.Cess + form16_1.HCess + 0.49);
                        double dIntAmt = CommonFunctions.RoundOff(form16_1.Interest + 0.49);
                        double dOthersAmt = CommonFunctions.RoundOff(form16_1.Others + 0.49);
                        double dLateFee = CommonFunctions.RoundOff(form16_1.latefilefee + 0.49);
                        double dTotalTax = CommonFunctions.RoundOff(dTaxAmt + dSurchargeAmt + dCessAmt + 0.49);
                        double dTotalPayment = CommonFunctions.RoundOff(dTaxAmt + dSurchargeAmt + dCessAmt + dIntAmt + dOthersAmt + form16_1.latefilefee + 0.49);
                        double dTotAmt = form16_1.amt + form16_1.SurCharge + form16_1.Cess + form16_1.HCess;
                        // Rows drives three things: the deductee count in CD, whether the annexure
                        // totals are filled, and when a line break follows a DD record.
                        int Rows = step1.Count;

                        sb.Append(sr_no);
                        sb.Append(des);
                        sb.Append("CD");
                        sb.Append(des);
                        sb.Append("1");
                        sb.Append(des);
                        sb.Append(iChallan);
                        sb.Append(des);
                        sb.Append(Rows);
                        sb.Append(des);
                        // N marks a real challan, while the nil challan branch writes Y.
                        sb.Append("N");
                        sb.Append(des);
                        sb.Append("");
                        sb.Append(des);
                        // Total tax, interest, fee, others and the grand total follow, each with
                        // two decimals, so 1234 is written as 1234.00.
                        sb.Append(string.Format("{0:0.00}", dTotalTax));
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", dIntAmt));
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", dLateFee));
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", dOthersAmt));
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", dTotalPayment));
                        sb.Append(des);
                        sb.Append("C");
                        sb.Append(des);
                        sb.Append("");
                        sb.Append(des);
                        // BSR code should be 7 digits and challan no should be 5 digits.
                        if (form16_1.BSRCode.Length >= 7)
                        {
                            // BSR codes longer than 7 characters keep their first 7.
                            sb.Append(form16_1.BSRCode.Substring(0, 7));
                            sb.Append(des);
                        }
                        else
                        {
                            // Shorter BSR codes are left-padded with zeros, so 12345 becomes
                            // 0012345.
                            sb.Append(form16_1.BSRCode.PadLeft(7, '0'));
                            sb.Append(des);
                        }
                        sb.Append("");
                        sb.Append(des);
                        // Challan numbers follow the same rule with width 5: 123456 becomes 12345
                        // and 42 becomes 00042.
                        if (form16_1.ChallanNo.Length >= 5)
                        {
                            sb.Append(form16_1.ChallanNo.Substring(0, 5));
                            sb.Append(des);
                        }
                        else
                        {
                            sb.Append(form16_1.ChallanNo.PadLeft(5, '0'));
                            sb.Append(des);
                        }
                        sb.Append("");
                        sb.Append(des);
                        // The challan date dt is written here in ddMMyyyy form. dt also fills the
                        // deposit date of each DD row, while DepDate fills their payment and
                        // deduction dates.
                        sb.Append(form16_1.dt.ToString("ddMMyyyy"));
                        sb.Append(des);
                        sb.Append("");
                        sb.Append(des);
                        // When the challan has deductee rows, both annexure totals equal
                        // dTotalTax. A challan with no rows reports 0.00 for both.
                        if (Rows > 0)
                        {
                            sb.Append(string.Format("{0:0.00}", dTotalTax));
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", dTotalTax));
                            sb.Append(des);
                        }
                        else
                        {
                            sb.Append("0.00");
                            sb.Append(des);
                            sb.Append("0.00");
                            sb.Append(des);
                        }
                        // The minor head column is left empty only for assessment year 201213.
                        sb.Append(iAssYear == 201213?"":"200"); //minor head
                        sb.Append(des);
                        // Interest and others are repeated in the allocation columns, followed by
                        // four empty fillers.
                        sb.Append(string.Format("{0:0.00}", dIntAmt));
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", dOthersAmt));
                        sb.Append(des);
                        sb.Append("");
                        sb.Append(des);
                        sb.Append("");
                        sb.Append(des);
                        sb.Append("");
                        sb.Append(des);
                        sb.Append("");
                        sb.Append(des);
                        // sr_no1 restarts at 1 for each challan and numbers its DD records, while
                        // sr_no keeps counting for the whole file.
                        int sr_no1 = 0;

                        // The CD line is closed here only when deductee rows follow. A challan
                        // without rows leaves it open for the break between challans or at the end
                        // of the challan section.
                        if (step1.Count > 0)
                        {
                            sb.AppendLine("");
                            lst = new List<string>();
                            lst.Add("Line Number");
                            lst.Add("Record Type");
                            lst.Add("Batch Number");
                            lst.Add("Deductee / Party Detail Record No");
                            lst.Add("Challan reference Number");
                            lst.Add("Mode");
                            lst.Add("Last deductee PAN ( Used for Verification) (Not applicable)");
                            lst.Add("Deductee's PAN");
                            lst.Add("Name of the Employee");
                            lst.Add("Remarks 1 (for future use)");
                            lst.Add("Remarks 2 (for future use)");
                            lst.Add("Remarks 3 (for future use)");
                            lst.Add("Remarks 4 (for future use)");
                            lst.Add("Remarks 5 (for future use)");
                            lst.Add("Section Code");
                            lst.Add("Remarks 6 (for future use)");
                            lst.Add("Remarks 7 (for future use)");
                            lst.Add("Whether the total amount of tax deducted as mentioned in Column (J) has been deposited (Yes/No)");
                            lst.Add("Date of payment / Credited (dd/mm/yyyy)");
                            lst.Add("Amount Paid/ Credited");
                            lst.Add("Grossing up Indicator (Not applicable)");
                            lst.Add("Remarks 9 (for future use)");
                            lst.Add("Remarks 10 (for future use)");
                            lst.Add("Total Tax Deducted");
                            lst.Add("Total Tax Deposited");
                            lst.Add("Last total Tax deducted (Used for Verification) (Not Applicable)");
                            lst.Add("Date of deduction (dd/mm/yyyy)");
                            lst.Add("Remarks 11 (for future use)");
                            lst.Add("Date of deposit (dd/mm/yyyy)");
                            lst.Add("Remarks 12 (for future use)");
                            lst.Add("Remarks 13 (for future use)");
                            lst.Add("Reason for non-deduction/lower deduction/higher deduction");
                            lst.Add("Certificate number(s) of the certificate under section 395(1) issued for non-deduction /lower deduction");
                            lst.Add("Filler 1");
                            lst.Add("Filler 2");
                            lst.Add("Filler 3");
                            lst.Add("Filler 4");
                            lst.Add("Filler 5");
                            lst.Add("Filler 6");
                        lst.Add("Filler 7");
                        lst.Add("Filler 8");
                        lst.Add("Last Total Tax Deposited  ( Used for Verification) (Not applicable)");
                            lst.Add("Filler 10");
                            lst.Add("Filler 11");
                            lst.Add("Record Hash  (Not applicable");
                            var line4 = lst;
                            // In csv mode the DD label row is repeated before each challan's
                            // deductees.
                            if (des == ",")
                            { foreach (var item in line4) { sb.Append(item); sb.Append(des); } sb.AppendLine(""); }
                        }

                        foreach (var row in step1)
                        {
                            row.objEmployee.Pan_no_new = row.objEmployee.Pan_no_new;
                            // Both counters advance once per deductee: sr_no for the file line,
                            // and sr_no1 for the record number within the challan.
                            sr_no = sr_no + 1;
                            sr_no1 = sr_no1 + 1;
                            sb.Append(sr_no);
                            sb.Append(des);
                            sb.Append("DD");
                            sb.Append(des);
                            sb.Append("1");
                            sb.Append(des);
                            sb.Append(sr_no1);
                            sb.Append(des);
                            sb.Append(iChallan);
                            sb.Append(des);
                            // The mode column after the challan reference holds the fixed letter
                            // O.
                            sb.Append("O");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            // A PAN longer than 10 characters keeps its first 10. An empty PAN is
                            // replaced by the placeholder PANNOTAVBL and logged with the employee,
                            // challan number and challan date, so the row still fills its column.
                            if (!string.IsNullOrEmpty(row.objEmployee.Pan_no_new))
                            {
                                if (row.objEmployee.Pan_no_new.Length > 10)
                                {
                                    sb.Append(row.objEmployee.Pan_no_new.Substring(0, 10));
                                    sb.Append(des);
                                }
                                else
                                {
                                    sb.Append(row.objEmployee.Pan_no_new);
                                    sb.Append(des);
                                }
                            }
                            else
                            {
                                sb.Append("PANNOTAVBL");
                                sb.Append(des);
                                if (sb1.Length > 0) { sb1.Append(Environment.NewLine); }
                                sb1.Append("PAN # NOT AVAILABLE : Emp Code :" + row.objEmployee.emp_name + "-" + row.objEmployee.emp_t_code + ", Challan no : " + form16_1.ChallanNo + ", Date : " + CommonFunctions.FormatDate(form16_1.dt) + ".");
                            }
                            // Names longer than 75 characters keep their first 75.
                            if (!string.IsNullOrWhiteSpace(row.objEmployee.emp_name) && row.objEmployee.emp_name.Length > 75)
                            {
                                sb.Append(row.objEmployee.emp_name.Substring(0, 75));
                                sb.Append(des);
                            }
                            else
                            {
                                sb.Append(row.objEmployee.emp_name);
                                sb.Append(des);
                            }
                            // Five empty remark columns come before the section code.
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            // The section code is 1002 for assessment years after 201213, and
                            // empty otherwise.
                            sb.Append(iAssYear > 201213 ? "1002" : "");// Section Code
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            // The deposited flag is always Y, whatever the amounts.
                            sb.Append("Y");//Total Tax Deposited
                            sb.Append(des);
                            // The challan's DepDate is the payment date for every deductee of that
                            // challan.
                            sb.Append(form16_1.DepDate.ToString("ddMMyyyy"));
                            sb.Append(des);
                            // A zero or negative TaxIncome writes 0.00 and logs a Salary Paid is
                            // ZERO note, and the row is still written.
                            if (row.TaxIncome > 0)
                            {
                                sb.Append(string.Format("{0:0.00}", row.TaxIncome));
                                sb.Append(des);
                            }
                            else
                            {
                                sb.Append(string.Format("{0:0.00}", 0));
                                sb.Append(des);
                                if (sb1.Length > 0) { sb1.Append(Environment.NewLine); }
                                sb1.Append(string.Format("Salary Paid is ZERO : {0}-{1}, Challan no : {2}, Date : {3}.", row.objEmployee.emp_name, row.objEmployee.emp_t_code, form16_1.ChallanNo, form16_1.dt));
                            }
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            // Deducted and deposited are the same sum of the row's tax, surcharge,
                            // cess and higher cess. For example, 1000 + 0 + 40 + 0 gives 1040.00
                            // in both columns.
                            double dTdsDeducted = row.Amt + row.SurCharge + row.Cess + row.HCess; 
                            sb.Append(string.Format("{0:0.00}", dTdsDeducted));
                            sb.Append(des);
                            double dTdsDeposit = row.Amt + row.SurCharge + row.Cess + row.HCess;
                            sb.Append(string.Format("{0:0.00}", dTdsDeposit));
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            // The deduction and deposit dates appear only when something was
                            // deposited. A zero row leaves all three date-related columns empty.
                            if (dTdsDeposit > 0)
                            {
                                sb.Append(form16_1.DepDate.ToString("ddMMyyyy"));
                                sb.Append(des);
                                sb.Append("");
                                sb.Append(des);
                                sb.Append(form16_1.dt.ToString("ddMMyyyy"));
                                sb.Append(des);
                            }
                            else
                            {
                                sb.Append(des);
                                sb.Append(des);
                                sb.Append(des);
                            }
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            // Reason is upper-cased and written only when it is A, B or C in
                            // either case, so b becomes B. Anything else leaves the column empty.
                            if (!string.IsNullOrWhiteSpace(row.Reason) && (row.Reason.ToUpper() == "A" || row.Reason.ToUpper() == "B" || row.Reason.ToUpper() == "C"))
                            {
                                sb.Append(row.Reason.ToUpper());
                                sb.Append(des);
                            }
                            else
                            {
                                sb.Append("");
                                sb.Append(des);
                            }
                            // The certificate number from TransNo is written only for reason A.
                            if (!string.IsNullOrWhiteSpace(row.Reason) && row.Reason.ToUpper() == "A")
                            {
                                sb.Append(row.TransNo);
                                sb.Append(des);
                            }
                            else
                            {
                                sb.Append("");
                                sb.Append(des);
                            }
                            // Eleven empty columns close the DD record.
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            // Every DD row except the last of its challan closes its line here.
                            // The last one stays open, so the challan loop or the end of the
                            // section decides what follows it.
                            if (sr_no1 < Rows) { sb.AppendLine(""); }
                        }

                        // Between challans the open line is closed. After the last challan, the
                        // break at the end of the section closes it, so no blank line appears.
                        if (iChallan < challan16.Count) { sb.AppendLine(""); }
                    }
                }
                else
                {
                    // On the nil challan path, one CD record is written with serial 1, zero
                    // deductees, indicator Y and 0.00 amounts, matching the count of 1 written in
                    // BH.
                    sr_no = sr_no + 1;
                    iChallan++;
                    sb.Append(sr_no);
                    sb.Append(des);
                    sb.Append("CD");
                    sb.Append(des);
                    sb.Append("1");
                    sb.Append(des);
                    sb.Append(iChallan);
                    sb.Append(des);
                    sb.Append("0");
                    sb.Append(des);
                    sb.Append("Y");
                    sb.Append(des);
                    sb.Append("");
                    sb.Append(des);
                    sb.Append("0.00");// Total tax
                    sb.Append(des);
                    sb.Append("0.00");// Interest
                    sb.Append(des);
                    sb.Append("0.00");// Fee
                    sb.Append(des);
                    sb.Append("0.00");// Others
                    sb.Append(des);
                    sb.Append("0.00");// Total
                    sb.Append(des);
                    sb.Append(""); //MODE
                    sb.Append(des);
                    sb.Append("");
                    sb.Append(des);
                    sb.Append(""); //BSR CODE
                    sb.Append(des);
                    sb.Append("");
                    sb.Append(des);
                    sb.Append("");
                    sb.Append(des);
                    sb.Append("");
                    sb.Append(des);
                    // The date column gets a fixed four-digit prefix chosen by quarter, followed
                    // by a year. Quarters 1 to 3 use FromYear and quarter 4 uses FromYear + 1, so
                    // quarter 4 of FromYear 2024 ends in 2025.
                    if (objForm24Q.quarter == 1) { sb.Append(string.Format("3006{0}", objForm24Q.FromYear)); sb.Append(des); }
                    else if (objForm24Q.quarter == 2) { sb.Append(string.Format("3009{0}", objForm24Q.FromYear)); sb.Append(des); }
                    else if (objForm24Q.quarter == 3) { sb.Append(string.Format("3112{0}", objForm24Q.FromYear)); sb.Append(des); }
                    else if (objForm24Q.quarter == 4) { sb.Append(string.Format("3103{0}", objForm24Q.FromYear + 1)); sb.Append(des); }
                    sb.Append("");
                    sb.Append(des);
                    // The annexure totals are 0 and 0.00, and then seven empty columns close the
                    // record.
                    sb.Append("0");
                    sb.Append(des);
                    sb.Append("0.00");// Total tax
                    sb.Append(des);
                    sb.Append("");
                    sb.Append(des);
                    sb.Append("");
                    sb.Append(des);
                    sb.Append("");
                    sb.Append(des);
                    sb.Append("");
                    sb.Append(des);
                    sb.Append("");
                    sb.Append(des);
                    sb.Append("");
                    sb.Append(des);
                    sb.Append("");
                    sb.Append(des);
                }
                // This closes the last CD or DD line in every case, so the salary section, or the
                // end of the file, starts on a new line.
                sb.AppendLine("");

                // iCount194p numbers the SD records 1, 2, 3 in form16 order, and each S16 and C6A
                // row repeats it to point to its SD record. At the end it equals form16.Count, the
                // count written in BH.
                int iCount194p = 0;
                // Salary details are written only for quarter 4 with a non-null Form 16 list.
                // Other quarters end after the challan section.
                if (form16 != null && objForm24Q.quarter == 4)
                {
                    lst = new List<string>();
                    lst.Add("Line Number");
                    lst.Add("Record Type");
                    lst.Add("Batch Number");
                    lst.Add("Challan-Detail Record Number");
                    lst.Add("Mode");
                    lst.Add("Filler7");
                    lst.Add("Employee PAN");
                    lst.Add("PAN Ref. No.");
                    lst.Add("Name of the employee");
                    lst.Add("Category of Employee");
                    lst.Add("Date from which employed with the current Employer");
                    lst.Add("Date to which employed with the current Employer");
                    lst.Add("Total amount of salary (refer note 4 on the physical Form 24Q)");
                    lst.Add("Filler 8");
                    lst.Add("Count of ' Salary Details  - Section 16 Detail ' Records  associated with this Deductee");
                    lst.Add("Gross Total of 'Total Deduction under section 16' under  associated Salary Details  - Section 16 Detail");
                    lst.Add("Income chargeable under the head Salaries (335-336)");
                    lst.Add("Income (including loss from house property) under any head other than income under the head 'salaries' offered for TDS [section 192 (2B)]");
                    lst.Add("Gross Total Income (351 + 352 + 354)");
                    lst.Add("Last Gross Total Income  ( Used for Verification)  (Not applicable)");
                    lst.Add("Count of ' Salary Details  - Chapter VI-A Detail ' Records  associated with Deductee - Chapter VIA Detail.");
                    lst.Add("Gross Total of 'Amount deductible under provisions of chapter VI-A' under  associated ' Salary Details  - Chapter VIA Detail '");
                    lst.Add("Total Taxable Income");
                    lst.Add("Income Tax on Total Income");
                    lst.Add("Surcharge");
                    lst.Add("Education Cess");
                    lst.Add("Income Tax Relief u/s 89 when salary etc is paid in arrear or advance");
                    lst.Add("Net Income Tax payable");
                    lst.Add("Total amount of tax deducted at source for the whole year");
                    lst.Add("Shortfall in tax deduction (+)/Excess tax deduction(-) [345-346)");
                    lst.Add("Aggregate amount of deductions admissible under section 80C 80CCC and 80CCD(1)");
                    lst.Add("Remarks2");
                    lst.Add("Remarks3");
                    lst.Add("Taxable Amount on which tax is deducted by the current employer");
                    lst.Add("Reported Taxable Amount on which tax is deducted by previous employer(S)");
                    lst.Add("Total Amount of tax deducted at source by the current employer for the whole year [aggregate of the amount in column 323 of Annexure I for all the four quarters in respect of each employee]");
                    lst.Add("Reported amount of Tax deducted at source by previous employer(s)/deductor(s) (income in respect of which included in computing tota");
                    lst.Add("Whether tax deducted at Higher rate due to non furnishing of PAN by deductee");
                    lst.Add("Aggregate rent payment exceeds rupees one lakh during previous year : Y/N");
                    lst.Add("count of PAN no of land loard");
                    lst.Add("PAN of landlord 1");
                    lst.Add("Name of landlord 1");
                    lst.Add("PAN of landlord 2");
                    lst.Add("Name of landlord 2");
                    lst.Add("PAN of landlord 3");
                    lst.Add("Name of landlord 3");
                    lst.Add("PAN of landlord 4");
                    lst.Add("Name of landlord 4");
                    lst.Add("Interest paid  to the lender under the head 'Income from house property'");
                    lst.Add("Count of PAN of the lender");
                    lst.Add("PAN of lender 1");
                    lst.Add("Name of lender 1");
                    lst.Add("PAN of lender 2");
                    lst.Add("Name of lender 2");
                    lst.Add("PAN of lender 3");
                    lst.Add("Name of lender 3");
                    lst.Add("PAN of lender 4");
                    lst.Add("Name of lender 4");
                    lst.Add("contributions approved superannuation fund");
                    lst.Add("Name of the superannuation fund");
                    lst.Add("Date from which the employee has contributed to the superannuation fund");
                    lst.Add("Date to which the employee has contributed to the superannuation fund");
                    lst.Add("The amount of contribution repaid on account of principal and interest from superannuation fund");
                    lst.Add("The average rate of deduction of tax during the preceding three years");
                    lst.Add("The amount of tax deducted on repayment of superannuation fund");
                    lst.Add("total 19 + 63 Gross total income including contribution repaid on account of principal and interest from superannuation fund");
                    lst.Add("Gross Salary as per provisions contained in sec.17(1) Greater than or equal to Zero. No value to be quoted for statements pertaining prior to FY 2018-19. Mandatory to mention value for statements pertaining to FY 2018-19 onwards");
                    lst.Add(" Value of perquisites [section 17(2)] (as per FormNo.12BA wherever applicable)");
                    lst.Add(" Profits in lieu of salary [section 17(3)] (as per FormNo.12BA wherever applicable)");
                    lst.Add("Travel concession or assistance [section 10(5)]");
                    lst.Add("Death-cum-retirement gratuity [section 10(10)]");
                    lst.Add(" Commuted value of pension [section 10(10A)]");
                    lst.Add("Cash equivalent of leave salary encashment [section 10(10AA)]");
                    lst.Add("House rent allowance [section 10(13A)]");
                    lst.Add(" Amount of any other exemption under section 10");
                    lst.Add("Total amount of exemption claimed under section 10");
                    lst.Add("Income under the head other sources offered for TDS [section 192 (2B)]");
                    lst.Add("Rebate under section 87A");
                    lst.Add("Whether opting for taxation u/s 115BAC?");
                    lst.Add("Other special allowances under section 10(14) ");
                    lst.Add("Amount reported as per section 192(2B), of other tax deducted at source or tax collected at source, other than (388)");
                    lst.Add("Filler 10  (Not applicable)");
                    lst.Add("Filler 11  (Not applicable)");
                    lst.Add("Filler 12  (Not applicable)");
                    lst.Add("Filler 13  (Not applicable)");
                    lst.Add("Filler 14  (Not applicable)");
                    lst.Add("Filler 15  (Not applicable)");
                    lst.Add("Record Hash  (Not applicable)"); //Not Applicable
                    var empty = lst;
                    // The SD label row is written once, and the S16 and C6A rows that follow get
                    // no label row of their own.
                    if (des == ",")
                    { foreach (var item in empty) { sb.Append(item); sb.Append(des); } sb.AppendLine(""); }

                    foreach (var form16_1 in form16)
                    {
                        // The per-employee accumulators start at zero for each Form 16 record, so
                        // nothing carries over between employees.
                        double dHouseExemp2 = 0.0, dProfTax = 0.0, dPF = 0.0, dPrevSal = 0.0, dPrevTaxDeduct = 0.0;
                        int DEA = 0, DEI = 0;
                        double dump10BC = 0.0;
                        List<string> lstLordName16C = null;
                        List<string> lstLordPAN16C = null;
                        List<string> lstLordName16B = null;
                        List<string> lstLordPAN16B = null;

                        bool Senior = objTaxDB.IsSeniorCitizen(CommonFunctions.MonthYear(form16_1.FromDate), form16_1.objEmployee.do_birth);
                        bool Super = objTaxDB.IsSuperSeniorCitizen(CommonFunctions.MonthYear(form16_1.FromDate), form16_1.objEmployee.do_birth);
                        // newTaxSlab comes from the tax regime flag for the record's ForYear: 0
                        // gives N and any other value gives Y, so ForYear 2024 reads
                        // Taxregime_2425. For years before 2020 or after 2026 it stays empty. Y is
                        // treated below as the new regime: it blanks the LTA and HRA exemptions
                        // and the 16(ii) and 16(iii) amounts, zeroes the loss, forces the VI-A
                        // count to 1 and suppresses most C6A rows.
                        string newTaxSlab = string.Empty;
                        if (form16_1.ForYear >= 2020)
                        {
                            if (form16_1.ForYear == 2020)
                            {
                                if (form16_1.objEmployee.Taxregime_2021 == 0)
                                {
                                    newTaxSlab = "N";
                                }
                                else { newTaxSlab = "Y"; }
                            }
                            if (form16_1.ForYear == 2021)
                            {
                                if (form16_1.objEmployee.Taxregime_2122 == 0)
                                {
                                    newTaxSlab = "N";
                                }
                                else { newTaxSlab = "Y"; }
                            }
                            if (form16_1.ForYear == 2022)
                            {
                                if (form16_1.objEmployee.Taxregime_2223 == 0)
                                {
                                    newTaxSlab = "N";
                                }
                                else { newTaxSlab = "Y"; }
                            }
                            if (form16_1.ForYear == 2023)
                            {
                                if (form16_1.objEmployee.Taxregime_2324 == 0)
                                {
                                    newTaxSlab = "N";
                                }
                                else { newTaxSlab = "Y"; }
                            }
                            if (form16_1.ForYear == 2024)
                            {
                                if (form16_1.objEmployee.Taxregime_2425 == 0)
                                {
                                    newTaxSlab = "N";
                                }
                                else { newTaxSlab = "Y"; }
                            }
                            if (form16_1.ForYear == 2025)
                            {
                                if (form16_1.objEmployee.Taxregime_2526 == 0)
                                {
                                    newTaxSlab = "N";
                                }
                                else { newTaxSlab = "Y"; }
                            }
                            if (form16_1.ForYear == 2026)
                            {
                                if (form16_1.objEmployee.Taxregime_2627 == 0)
                                {
                                    newTaxSlab = "N";
                                }
                                else { newTaxSlab = "Y"; }
                            }
                        }

                        form16_1.objEmployee.Pan_no_new = form16_1.objEmployee.Pan_no_new;
                        sr_no = sr_no + 1;
                        iCount194p++;
                        // The expense list read with "P" and "R" covers 1 April of FromYear to 31
                        // March of ToYear and feeds the rent and landlord columns.
                        var lstDec = objExpensesDB.GetList(form16_1.objEmployee.emp_code, new DateTime(objForm24Q.FromYear, 04, 01), new DateTime(objForm24Q.ToYear, 03, 31), "P", "R");
                        int? TotHID = lstDec?.ToList().Count;
                        // DEA counts every returned entry. A null list gives a null count, which
                        // Convert.ToInt32 turns into 0.
                        DEA = Convert.ToInt32(TotHID);
                        if (lstDec != null)
                        {
                            int cnt = 0;
                            lstLordName16C = new List<string>();
                            lstLordPAN16C = new List<string>();
                            foreach (var dat in lstDec)
                            {
                                // At most four landlords are kept, because the loop stops once cnt
                                // reaches 4, matching the four PAN and name pairs in the record.
                                // dHouseExemp2 sums only the kept entries.
                                if (cnt > 3)
                                {
                                    break;
                                }

                                // With chkGenfileWithoutPan set, entries with a blank landlord PAN
                                // are skipped. They neither take one of the four places nor add to
                                // the rent total.
                                if (!objForm24Q.chkGenfileWithoutPan)
                                {
                                    lstLordName16C.Add(dat.HOwnerName);
                                    lstLordPAN16C.Add(dat.HOwnerPan);
                                    dHouseExemp2 = dHouseExemp2 + dat.amt;
                                    cnt++;
                                }
                                else
                                {
                                    if (dat.HOwnerPan.Trim() != string.Empty)
                                    {
                                        lstLordName16C.Add(dat.HOwnerName);
                                        lstLordPAN16C.Add(dat.HOwnerPan);
                                        dHouseExemp2 = dHouseExemp2 + dat.amt;
                                        cnt++;
                                    }
                                }
                            }
                        }

                        // The list read with "H" and "L" feeds the lender columns in the same way.
                        // Up to four names and PANs are kept, dump10BC sums their amounts, and DEI
                        // counts all returned entries.
                        var lstDec1 = objExpensesDB.GetList(form16_1.objEmployee.emp_code, new DateTime(objForm24Q.FromYear, 04, 01), new DateTime(objForm24Q.ToYear, 03, 31), "H", "L");
                        int? TotHIC = lstDec1?.ToList().Count;
                        DEI = Convert.ToInt32(TotHIC);
                        if (lstDec1 != null)
                        {
                            int cnt = 0;
                            lstLordName16B = new List<string>();
                            lstLordPAN16B = new List<string>();
                            foreach (var dat in lstDec1)
                            {
                                if (cnt > 3)
                                {
                                    break;
                                }
                                lstLordName16B.Add(dat.HOwnerName);
                                lstLordPAN16B.Add(dat.HOwnerPan);
                                dump10BC = dump10BC + dat.amt;
                                cnt++;
                            }
                        }
                        // Previous-job data is matched on employee code and the exact FromFy and
                        // ToFy of the return, and the first match is used.
                        var prevAdd = lstPrevSal?.Where(x => x.emp_code == form16_1.objEmployee.emp_code && x.FromFy == objForm24Q.FromYear && x.ToFy == objForm24Q.ToYear).FirstOrDefault();
                        if (prevAdd != null)
                        {
                            dProfTax = prevAdd.ProfTax;
                            dPF = prevAdd.TotalPF;
                        }
                        // Previous salary and TDS come from the Form 16 record and are zeroed when
                        // PrevJob is 1. Every later use of dPrevSal and dPrevTaxDeduct then sees 0
                        // in that mode.
                        dPrevSal = form16_1.PrevSal;
                        dPrevTaxDeduct = form16_1.PrevTds;
                        if (iPrevProfTax == 1)
                        {
                            dPrevSal = 0;
                            dPrevTaxDeduct = 0;
                        }

                        // Superannuation data is matched on employee code and year, with the
                        // stored years converted to int. Without a match, all three amounts stay 0
                        // and the superannuation columns are written as N.
                        var fy16_superAnn = lstSuper16?.Where(x => x.emp_code == form16_1.objEmployee.emp_code && Convert.ToInt32(x.FromYear) == objForm24Q.FromYear && Convert.ToInt32(x.ToYear) == objForm24Q.ToYear).FirstOrDefault();
                        double dOldAmt = 0.0, dOldIncl = 0.0, dOldTax = 0.0;
                        if (fy16_superAnn != null)
                        {
                            dOldAmt = fy16_superAnn.Amt;
                            dOldIncl = fy16_superAnn.IncludeTds;
                            dOldTax = fy16_superAnn.TdsDeduct;
                        }

                        // The SD record starts with batch 1, the record number from iCount194p and
                        // mode A, followed by an empty column.
                        sb.Append(sr_no);
                        sb.Append(des);
                        sb.Append("SD");
                        sb.Append(des);
                        sb.Append("1");
                        sb.Append(des);
                        sb.Append(iCount194p);
                        sb.Append(des);
                        sb.Append("A");
                        sb.Append(des);
                        sb.Append("");
                        sb.Append(des);
                        // The PAN is trimmed and cut to 10 characters. An empty PAN becomes
                        // PANNOTAVBL, is logged, and also makes the higher rate column Y.
                        if (!string.IsNullOrEmpty(form16_1.objEmployee.Pan_no_new))
                        {
                            sb.Append((form16_1.objEmployee.Pan_no_new.Trim()).Substring(0, (form16_1.objEmployee.Pan_no_new.Trim().Length <= 10) ? form16_1.objEmployee.Pan_no_new.Trim().Length : 10));
                            sb.Append(des);
                        }
                        else
                        {
                            sb.Append("PANNOTAVBL"); // Pan should be blank or 10 character alphameric.
                            sb.Append(des);
                            if (sb1.Length > 0) { sb1.Append(Environment.NewLine); }
                            sb1.Append("PAN # NOT AVAILABLE : Emp Code :" + form16_1.objEmployee.emp_t_code + ", Name :" + form16_1.objEmployee.emp_name);
                        }
                        // The PAN reference number is left empty, and the trimmed name follows,
                        // cut to 75 characters.
                        sb.Append(des);
                        sb.Append((form16_1.objEmployee.emp_name.Trim()).Substring(0, (form16_1.objEmployee.emp_name.Trim().Length <= 75) ? form16_1.objEmployee.emp_name.Trim().Length : 75));
                        sb.Append(des);
                        // YearEndDate is built from ToYear and month 03, for example 202503 for
                        // ToYear 2025. The age test compares against one month after it.
                        DateTime YearEndDate = CommonFunctions.GetStartDateOfMonth(Convert.ToInt32(string.Format("{0}03", objForm24Q.ToYear)));
                        // The category takes the first match: O when the 80th birthday falls
                        // before the cut-off, S when the 60th does (the 65th for FromYear before
                        // 2011), W for a female employee otherwise, and G for everyone else. An
                        // employee whose 60th birthday falls before the cut-off is S even when sex
                        // is F.
                        if (form16_1.objEmployee.do_birth.Value.AddYears(80) < YearEndDate.AddMonths(1))
                        {
                            sb.Append("O");//super sei
                            sb.Append(des);
                        }
                        else if (form16_1.objEmployee.do_birth.Value.AddYears(objForm24Q.FromYear >= 2011 ? 60 : 65) < YearEndDate.AddMonths(1))
                        {
                            sb.Append("S"); //sei
                            sb.Append(des);
                        }
                        else if (form16_1.objEmployee.sex == "F")
                        {
                            sb.Append("W");
                            sb.Append(des);
                        }
                        else
                        {
                            sb.Append("G");
                            sb.Append(des);
                        }
                        // An employee who joined on or before the start of April of FromYear is
                        // shown from the year's first day, written as 0104 followed by FromYear.
                        // Later joiners show their own join date as ddMMyyyy.
                        if ((form16_1.objEmployee.do_join) <= CommonFunctions.GetStartDateOfMonth(Convert.ToInt32(string.Format("{0}04", objForm24Q.FromYear))))
                        {
                            sb.Append(string.Format("0104{0}", objForm24Q.FromYear)); //first date of year
                            sb.Append(des);
                        }
                        else
                        {
                            sb.Append(string.Format("{0:00}", form16_1.objEmployee.do_join.Value.Day) + string.Format("{0:00}", form16_1.objEmployee.do_join.Value.Month) + string.Format("{0:00}", form16_1.objEmployee.do_join.Value.Year));
                            sb.Append(des);
                        }

                        // The end date starts as the last date of March of ToYear. It is pulled
                        // back to the resignation date when setup Form16Date is 1, or to the
                        // leaving date otherwise, but only when that date is earlier. A null date
                        // compares false and leaves the year end, and a missing setup row reads as
                        // 0 and uses the leaving date.
                        DateTime dtDateto = CommonFunctions.GetLastDateOfMonth(3, objForm24Q.ToYear);
                        int dFormat = Convert.ToInt32(lstApp?.FirstOrDefault(x => x.SetupType == "Form16Date")?.SetupValue);
                        if (dFormat == 1)
                        {
                            if (form16_1.objEmployee.do_resign < dtDateto)
                            {
                                dtDateto = Convert.ToDateTime(form16_1.objEmployee.do_resign);
                            }
                        }
                        else
                        {
                            if (form16_1.objEmployee.do_left < dtDateto)
                            {
                                dtDateto = Convert.ToDateTime(form16_1.objEmployee.do_left);
                            }
                        }
                        sb.Append(string.Format("{0:00}", dtDateto.Day) + string.Format("{0:00}", dtDateto.Month) + string.Format("{0:00}", dtDateto.Year)); //to date
                        sb.Append(des);
                        // Total salary adds the previous salary to gross_sal; with PrevJob set to
                        // 1 that addition is 0.
                        sb.Append(string.Format("{0:0.00}", (form16_1.gross_sal + dPrevSal)) ?? "");
                        sb.Append(des);
                        sb.Append("");
                        sb.Append(des);
                        // This section 16 count must equal the S16 rows written later, which use
                        // the same three > 0 tests on std_ded, Ea and Pt.
                        int iDedNo = 0;
                        if (form16_1.std_ded > 0) { iDedNo = iDedNo + 1; }
                        if (form16_1.Ea > 0) { iDedNo = iDedNo + 1; }
                        if (form16_1.Pt > 0) { iDedNo = iDedNo + 1; }
                        sb.Append(iDedNo);
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", form16_1.bal2) ?? "");
                        sb.Append(des);
                        double dIncomeover = 0.0;
                        // Income under salaries is bal1 plus previous salary minus the section 16
                        // total. For example, 600000 + 100000 - 50000 gives 650000.00.
                        dIncomeover = (form16_1.bal1 + dPrevSal - form16_1.bal2);
                        sb.Append(string.Format("{0:0.00}", dIncomeover) ?? "");
                        sb.Append(des);
                        // Under the new regime this column is 0.00. Otherwise Loss is negated, so
                        // 200000 is written as -200000.00.
                        sb.Append(string.Format("{0:0.00}", (newTaxSlab == "Y"?0:-form16_1.Loss)) ?? ""); //loss to be -ve
                        sb.Append(des);
                        // bal4 is the gross total income. It is kept as dTotInc, which is the cap
                        // for the 80C figures and the base for the superannuation total.
                        sb.Append(string.Format("{0:0.00}", form16_1.bal4) ?? "");
                        sb.Append(des);
                        // The last gross total income column stays empty.
                        sb.Append("");
                        double dTotInc = form16_1.bal4;
                        sb.Append(des);
                        // The VI-A count adds one for each of the ten amounts that is zero or
                        // more, plus one when the sum of amounts 11 to 17 is zero or more.
                        // All-zero amounts therefore give 11, the number of C6A rows written below
                        // for such a record under the old regime.
                        iDedNo = 0;
                        if (form16_1.DedVI_Addamt1 >= 0) { iDedNo = iDedNo + 1; }
                        if (form16_1.DedVI_Addamt2 >= 0) { iDedNo = iDedNo + 1; }
                        if (form16_1.DedVI_Addamt3 >= 0) { iDedNo = iDedNo + 1; }
                        if (form16_1.DedVI_Addamt4 >= 0) { iDedNo = iDedNo + 1; }
                        if (form16_1.DedVI_Addamt5 >= 0) { iDedNo = iDedNo + 1; }
                        if (form16_1.DedVI_Addamt6 >= 0) { iDedNo = iDedNo + 1; }
                        if (form16_1.DedVI_Addamt7 >= 0) { iDedNo = iDedNo + 1; }
                        if (form16_1.Dedvi_AddAmt8 >= 0) { iDedNo = iDedNo + 1; }
                        if (form16_1.dedvi_addamt9 >= 0) { iDedNo = iDedNo + 1; }
                        if (form16_1.dedvi_addamt10 >= 0) { iDedNo = iDedNo + 1; }
                        if ((form16_1.dedvi_addamt11 + form16_1.dedvi_addamt12 + form16_1.dedvi_addamt13 + form16_1.dedvi_addamt14 + form16_1.dedvi_addamt15 + form16_1.dedvi_addamt16 + form16_1.dedvi_addamt17) >= 0) { iDedNo = iDedNo + 1; }

                        // Under the new regime the count is forced to 1. Of the C6A rows below,
                        // only 80CCD(2) has no regime test, so it is the one row still written
                        // when its amount is zero or more.
                        if (newTaxSlab == "Y") //new regime
                        {
                            iDedNo = 1;
                        }

                        sb.Append(iDedNo); 
                        sb.Append(des);
                        // bal5 is the VI-A total that the consistency check below compares with
                        // the individual amounts, and TotalIncome follows it.
                        sb.Append(string.Format("{0:0.00}", form16_1.bal5) ?? "");
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", form16_1.TotalIncome) ?? "");
                        sb.Append(des);
                        // With PrevJob set to 1, tax comes from Tax, SurCharge and Cess, and
                        // dPrevTaxDeduct is already 0. Net tax subtracts D88 and sec89. The TDS
                        // total adds current TDS, previous TDS, superannuation TDS (only when
                        // IncludeTds is 0), reported TDS and TCS.
                        if (iPrevProfTax == 1)
                        {
                            // For example, Tax 50000, SurCharge 0, Cess 2000, D88 0 and sec89 0
                            // give net tax 52000.00. With tds 48000 and nothing else, the TDS
                            // total is 48000.00 and the shortfall is 4000.00; a negative value
                            // would mean excess deduction.
                            double dTax = form16_1.Tax + form16_1.SurCharge + form16_1.Cess - (form16_1.D88 + form16_1.sec89);
                            double dTdsTotal = form16_1.tds + dPrevTaxDeduct + (dOldIncl == 0 ? dOldTax : 0) + (form16_1.TdsReported + form16_1.TaxCollectedAtSourceTCS);
                            sb.Append(string.Format("{0:0.00}", form16_1.Tax) ?? "");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.SurCharge) ?? "");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.Cess) ?? "");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.sec89) ?? "");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", dTax) ?? "");
                            sb.Append(des); //Net Tax payable
                            sb.Append(string.Format("{0:0.00}", dTdsTotal) ?? ""); //Previous Tax Deduct
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", (dTax - dTdsTotal)) ?? "");
                            sb.Append(des);// i.e Shortfall/Excess 
                        }
                        else
                        {
                            // Otherwise the WithPrev amounts are used with the same arithmetic.
                            // Net tax is TaxWithPrev - D88 + SurchargeWithPrev + CessWithPrev -
                            // sec89, and the TDS total is the same sum, including
                            // previous-employer TDS.
                            sb.Append(string.Format("{0:0.00}", form16_1.TaxWithPrev) ?? "");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.SurchargeWithPrev) ?? "");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.CessWithPrev) ?? "");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.sec89) ?? "");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", (form16_1.TaxWithPrev - form16_1.D88 + form16_1.SurchargeWithPrev + form16_1.CessWithPrev - form16_1.sec89)) ?? "");
                            sb.Append(des); //Net Tax payable
                            sb.Append(string.Format("{0:0.00}", (form16_1.tds + dPrevTaxDeduct + (dOldIncl == 0 ? dOldTax : 0) + (form16_1.TdsReported + form16_1.TaxCollectedAtSourceTCS) )) ?? ""); //Previous Tax Deduct
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", (form16_1.TaxWithPrev - form16_1.D88 + form16_1.SurchargeWithPrev + form16_1.CessWithPrev - form16_1.sec89 - (form16_1.tds + dPrevTaxDeduct + (dOldIncl == 0 ? dOldTax : 0) + (form16_1.TdsReported + form16_1.TaxCollectedAtSourceTCS)) )) ?? "");
                            sb.Append(des);// i.e Shortfall/Excess 
                        }
                        // The aggregate 80C, 80CCC and 80CCD(1) figure is capped at gross total
                        // income. For example, bal4 120000 with amounts 100000, 30000 and 20000
                        // writes 120000.00 instead of 150000.00.
                        if (dTotInc < (form16_1.DedVI_Addamt1 + form16_1.DedVI_Addamt2 + form16_1.DedVI_Addamt3))
                        {
                            sb.Append(string.Format("{0:0.00}", dTotInc) ?? "");
                        }
                        else
                        {
                            sb.Append(string.Format("{0:0.00}", form16_1.DedVI_Addamt1 + form16_1.DedVI_Addamt2 + form16_1.DedVI_Addamt3) ?? "");
                        }
                        sb.Append(des);
                        // Remarks 2 and 3 stay empty.
                        sb.Append("");
                        sb.Append(des);
                        sb.Append(des);
                        // The current and previous employer amounts are written separately here:
                        // taxable salary, then previous salary, then current TDS, then previous
                        // TDS.
                        sb.Append(string.Format("{0:0.00}", form16_1.gross_sal) ?? "");
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", dPrevSal) ?? "");
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", form16_1.tds) ?? "");
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", dPrevTaxDeduct) ?? "");
                        sb.Append(des);
                        // Higher rate is Y when the PAN is blank or is the placeholder itself, and
                        // N otherwise.
                        sb.Append((string.IsNullOrWhiteSpace(form16_1.objEmployee.Pan_no_new)||form16_1.objEmployee.Pan_no_new.Trim()=="PANNOTAVBL")? "Y" : "N"); //Deduct at higher rate
                        sb.Append(des);
                        // Landlord details appear only when the kept rent exceeds 100000, at least
                        // one declaration exists and chkGenfileWithoutPan is off. Every other case
                        // writes N, 0 and eight empty columns, so the column count stays the same.
                        if (dHouseExemp2 > 100000)
                        {
                            if (DEA == 0 || objForm24Q.chkGenfileWithoutPan)
                            {
                                sb.Append("N");
                                sb.Append(des); //Aggr rent gt one lakh if aggr is not given then no
                                sb.Append("0");
                                sb.Append(des);//No of house owners.
                                sb.Append("");
                                sb.Append(des);
                                sb.Append("");
                                sb.Append(des);
                                sb.Append("");
                                sb.Append(des);
                                sb.Append("");
                                sb.Append(des);
                                sb.Append("");
                                sb.Append(des);
                                sb.Append("");
                                sb.Append(des);
                                sb.Append("");
                                sb.Append(des);
                                sb.Append("");
                                sb.Append(des);
                            }
                            else
                            {
                                sb.Append("Y");
                                sb.Append(des); //Aggr rent gt one lakh if aggr is not given then no
                                sb.Append(DEA);
                                sb.Append(des);//No of house owners.
                                // The count written is DEA, covering all returned entries, while
                                // at most four PAN and name pairs follow. Missing pairs are empty,
                                // so two landlords fill the first two pairs and leave four empty
                                // columns.
                                sb.Append((lstLordPAN16C?.Count > 0) ? lstLordPAN16C[0] : "");
                                sb.Append(des);
                                sb.Append((lstLordName16C?.Count > 0) ? lstLordName16C[0] : "");
                                sb.Append(des);
                                sb.Append((lstLordPAN16C?.Count > 1) ? lstLordPAN16C[1] : "");
                                sb.Append(des);
                                sb.Append((lstLordName16C?.Count > 1) ? lstLordName16C[1] : "");
                                sb.Append(des);
                                sb.Append((lstLordPAN16C?.Count > 2) ? lstLordPAN16C[2] : "");
                                sb.Append(des);
                                sb.Append((lstLordName16C?.Count > 2) ? lstLordName16C[2] : "");
                                sb.Append(des);
                                sb.Append((lstLordPAN16C?.Count > 3) ? lstLordPAN16C[3] : "");
                                sb.Append(des);
                                sb.Append((lstLordName16C?.Count > 3) ? lstLordName16C[3] : "");
                                sb.Append(des);
                            }
                        }
                        else
                        {
                            sb.Append("N");
                            sb.Append(des); //Aggr rent gt one lakh if aggr is not given then no
                            sb.Append("0");
                            sb.Append(des);//No of house owners.
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                        }
                        // Lender details follow when the kept interest amount is above 0, with DEI
                        // as the count and up to four PAN and name pairs. Otherwise the record
                        // gets N, 0 and eight empty columns.
                        if (dump10BC > 0)
                        {
                            sb.Append("Y");
                            sb.Append(des); //Interest paid
                            sb.Append(DEI);
                            sb.Append(des);//No of lenders.
                            sb.Append((lstLordPAN16B?.Count > 0) ? lstLordPAN16B[0] : "");
                            sb.Append(des);
                            sb.Append((lstLordName16B?.Count > 0) ? lstLordName16B[0] : "");
                            sb.Append(des);
                            sb.Append((lstLordPAN16B?.Count > 1) ? lstLordPAN16B[1] : "");
                            sb.Append(des);
                            sb.Append((lstLordName16B?.Count > 1) ? lstLordName16B[1] : "");
                            sb.Append(des);
                            sb.Append((lstLordPAN16B?.Count > 2) ? lstLordPAN16B[2] : "");
                            sb.Append(des);
                            sb.Append((lstLordName16B?.Count > 2) ? lstLordName16B[2] : "");
                            sb.Append(des);
                            sb.Append((lstLordPAN16B?.Count > 3) ? lstLordPAN16B[3] : "");
                            sb.Append(des);
                            sb.Append((lstLordName16B?.Count > 3) ? lstLordName16B[3] : "");
                            sb.Append(des);
                        }
                        else
                        {
                            sb.Append("N");
                            sb.Append(des); //Interest paid
                            sb.Append("0");
                            sb.Append(des);//No of lenders.
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                        }
                        // Superannuation repayment is reported only when the matched amount is
                        // above 0, which also means fy16_superAnn is set. Otherwise N and seven
                        // empty columns keep the same width.
                        if (dOldAmt > 0)
                        {
                            sb.Append("Y");
                            sb.Append(des);
                            sb.Append(fy16_superAnn?.FundName);
                            sb.Append(des);
                            sb.Append(Convert.ToDateTime(fy16_superAnn?.StartDate).ToString("ddMMyyyy"));
                            sb.Append(des);
                            sb.Append(Convert.ToDateTime(fy16_superAnn?.EndDate).ToString("ddMMyyyy"));
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", dOldAmt) ?? "");
                            sb.Append(des);
                            // AvgRate is parsed with Val, which reads the leading number of the
                            // text and gives 0 when there is none. It is written with four
                            // decimals, so 12.5 becomes 12.5000.
                            sb.Append(string.Format("{0:0.0000}", Microsoft.VisualBasic.Conversion.Val(fy16_superAnn?.AvgRate)) ?? "");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", dOldTax) ?? "");
                            sb.Append(des);
                            // The total including repayment is gross total income plus the repaid
                            // amount, so 500000 + 20000 gives 520000.00.
                            sb.Append(string.Format("{0:0.00}", (dTotInc + dOldAmt)) ?? "");
                            sb.Append(des);
                        }
                        else
                        {
                            sb.Append("N");
                            sb.Append(des);
                            sb.Append(des);
                            sb.Append(des);
                            sb.Append(des);
                            sb.Append(des);
                            sb.Append(des);
                            sb.Append(des);
                            sb.Append(des);
                        }
                        // The section 17 salary parts and the section 10 exemptions follow. Under
                        // the new regime, LTA and HRA are written empty.
                        sb.Append(string.Format("{0:0.00}", form16_1.GrossEarning) ?? "");
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", (form16_1.Perks)) ?? "");
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", (form16_1.ProfitInLieu)) ?? "");
                        sb.Append(des);
                        sb.Append((newTaxSlab=="Y"?"" : string.Format("{0:0.00}", form16_1.LTA_Exem)) ?? "");
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", form16_1.Gratuity_Exem) ?? "");
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", form16_1.Pension_Exem) ?? "");
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", form16_1.LeaveEnch_Exem) ?? "");
                        sb.Append(des);
                        sb.Append((newTaxSlab == "Y" ? "" : string.Format("{0:0.00}", form16_1.HRA_Exem)) ?? ""); //new tax slab cleared
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", form16_1.sec10_OtherExem) ?? "");
                        sb.Append(des);
                        // The total exemption leaves out LTA and HRA under the new regime. For
                        // example, LTA 10000, HRA 50000 and gratuity 20000 give 80000.00 under the
                        // old regime but 20000.00 under the new one.
                        sb.Append(string.Format("{0:0.00}", ((newTaxSlab == "Y" ? 0:form16_1.LTA_Exem + form16_1.HRA_Exem) + form16_1.Gratuity_Exem + form16_1.Pension_Exem + form16_1.LeaveEnch_Exem + form16_1.sec10_OtherExem)) ?? "");
                        sb.Append(des);
                        // IncomeReported fills the other sources column, and D88 fills the rebate
                        // column.
                        sb.Append(string.Format("{0:0.00}", form16_1.IncomeReported) ?? "");
                        sb.Append(des);
                        sb.Append(string.Format("{0:0.00}", form16_1.D88) ?? "");
                        sb.Append(des);
                        // The regime column is written only when newTaxSlab is set. Up to ForYear
                        // 2022 the letter is written as is; from 2023 it is inverted, so a nonzero
                        // regime flag gives Y before 2023 and N from 2023.
                        if (!string.IsNullOrEmpty(newTaxSlab))
                        {
                            if (form16_1.ForYear <= 2022)
                            {
                                sb.Append(newTaxSlab);
                                sb.Append(des);
                            }
                            else if (form16_1.ForYear >= 2023)
                            {
                                sb.Append(newTaxSlab=="Y"?"N":"Y");
                                sb.Append(des);
                            }
                        }
                        // From FromYear 2023 the next column is 0.00; for earlier years it is
                        // empty.
                        if (objForm24Q.FromYear >= 2023) { sb.Append(string.Format("{0:0.00}", 0)); sb.Append(des); }
                        else { sb.Append(""); sb.Append(des); }
                        // Other TDS or TCS reported is TdsReported plus TaxCollectedAtSourceTCS,
                        // the same pair added into the TDS total above. Six empty fillers then
                        // close the SD record.
                        sb.Append(string.Format("{0:0.00}", (form16_1.TdsReported + form16_1.TaxCollectedAtSourceTCS))); sb.Append(des);
                        sb.Append("");
                        sb.Append(des);
                        sb.Append("");
                        sb.Append(des);
                        sb.Append("");
                        sb.Append(des);
                        sb.Append("");
                        sb.Append(des);
                        sb.Append("");
                        sb.Append(des);
                        sb.Append("");
                        sb.Append(des);
                        // DEI is reused here as the S16 serial, after its lender count was
                        // written, and is reset again later for the C6A serial.
                        DEI = 0;
                        // Each S16 row first closes the previous line and takes the next file line
                        // number. It repeats iCount194p to tie it to its SD record, then gives its
                        // own serial and the section code.
                        if (form16_1.std_ded > 0)
                        {
                            sb.AppendLine("");
                            sr_no = sr_no + 1;
                            DEI = DEI + 1;
                            sb.Append(sr_no);
                            sb.Append(des);
                            sb.Append("S16");
                            sb.Append(des);
                            sb.Append("1");
                            sb.Append(des);
                            sb.Append(iCount194p);
                            sb.Append(des);
                            sb.Append(DEI);
                            sb.Append(des);
                            sb.Append("16(ia)");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.std_ded) ?? "");//ded u/s 16(ia) 
                            sb.Append(des);
                        }
                        if (form16_1.Ea > 0)
                        {
                            sb.AppendLine("");
                            sr_no = sr_no + 1;
                            DEI = DEI + 1;
                            sb.Append(sr_no);
                            sb.Append(des);
                            sb.Append("S16");
                            sb.Append(des);
                            sb.Append("1");
                            sb.Append(des);
                            sb.Append(iCount194p);
                            sb.Append(des);
                            sb.Append(DEI);
                            sb.Append(des);
                            sb.Append("16(ii)");
                            sb.Append(des);
                            // Under the new regime the 16(ii) and 16(iii) rows are still written
                            // when their amounts are above 0, but their amount columns are empty.
                            sb.Append((newTaxSlab == "Y"? "":string.Format("{0:0.00}", form16_1.Ea)) ?? "");//ded u/s 16(ii) 
                            sb.Append(des);
                        }
                        if (form16_1.Pt > 0)
                        {
                            sb.AppendLine("");
                            sr_no = sr_no + 1;
                            DEI = DEI + 1;
                            sb.Append(sr_no);
                            sb.Append(des);
                            sb.Append("S16");
                            sb.Append(des);
                            sb.Append("1");
                            sb.Append(des);
                            sb.Append(iCount194p);
                            sb.Append(des);
                            sb.Append(DEI);
                            sb.Append(des);
                            sb.Append("16(iii)");
                            sb.Append(des);
                            sb.Append((newTaxSlab == "Y"? "":string.Format("{0:0.00}", form16_1.Pt)) ?? "");//ded u/s 16(iii)
                            sb.Append(des);
                        }

                        DEI = 0;
                        // C6A rows start here, each on a new line with the next DEI serial. The
                        // 80CCG row fills one amount column and leaves two empty.
                        if (form16_1.dedvi_addamt10 >= 0 && newTaxSlab!="Y")
                        {
                            sb.AppendLine("");
                            sr_no = sr_no + 1;
                            DEI = DEI + 1;
                            sb.Append(sr_no);
                            sb.Append(des);
                            sb.Append("C6A");
                            sb.Append(des);
                            sb.Append("1");
                            sb.Append(des);
                            sb.Append(iCount194p);
                            sb.Append(des);
                            sb.Append(DEI);
                            sb.Append(des);
                            sb.Append("80CCG");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.dedvi_addamt10) ?? ""); //ded u/s 80CCG
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                            sb.Append(des);
                        }
                        // The OTHERS figure starts as the sum of amounts 11 to 17.
                        double d80OthersAmt = (form16_1.dedvi_addamt11 + form16_1.dedvi_addamt12 + form16_1.dedvi_addamt13 + form16_1.dedvi_addamt14 + form16_1.dedvi_addamt15 + form16_1.dedvi_addamt16 + form16_1.dedvi_addamt17);
                        // An 80TTB amount in slot 9 moves into OTHERS, and slot 9 is zeroed on the
                        // record itself. The 80TTA row later shows 0.00, and the check below does
                        // not count the amount twice.
                        if (form16_1.dedvi_aname9 == "Ded.U/S 80TTB" && form16_1.dedvi_addamt9 >= 0)
                        {
                            d80OthersAmt = d80OthersAmt + form16_1.dedvi_addamt9;
                            form16_1.dedvi_addamt9 = 0;
                        }

                        // d80Max1_3 applies the same cap on amounts 1 to 3 as the aggregate column
                        // above.
                        double d80Max1_3 = 0.0;
                        if (form16_1.bal4 < (form16_1.DedVI_Addamt1 + form16_1.DedVI_Addamt2 + form16_1.DedVI_Addamt3))
                        { d80Max1_3 = form16_1.bal4; }
                        else { d80Max1_3 = form16_1.DedVI_Addamt1 + form16_1.DedVI_Addamt2 + form16_1.DedVI_Addamt3; }
                        // This check requires bal5 to equal OTHERS plus the capped amounts 1 to 3
                        // plus amounts 4 to 10, compared exactly as doubles. A mismatch is logged
                        // and does not stop generation. For example, bal5 160000 matches when bal4
                        // is at least 150000, amounts 1 to 3 total 150000 and slot 6 holds 10000.
                        if (!(form16_1.bal5 == (d80OthersAmt + d80Max1_3 + form16_1.DedVI_Addamt4 + form16_1.DedVI_Addamt5 + form16_1.DedVI_Addamt6 + form16_1.DedVI_Addamt7 + form16_1.Dedvi_AddAmt8 + form16_1.dedvi_addamt9 + form16_1.dedvi_addamt10)))
                        {
                            if (sb1.Length > 0) { sb1.Append(Environment.NewLine); }
                            sb1.Append("Deduction under VI A not Matching : Emp Code :" + form16_1.objEmployee.emp_t_code + ", Name :" + form16_1.objEmployee.emp_name);
                        }

                        // An 80GGC amount in slot 8 is added to OTHERS only after the check,
                        // because the check already counts slot 8 directly. The 80G row then
                        // writes 0.00, because its name is Ded.U/S 80GGC rather than Ded.U/S 80G.
                        if (form16_1.Dedvi_Aname8 == "Ded.U/S 80GGC" && form16_1.Dedvi_AddAmt8 > 0)
                        { d80OthersAmt = d80OthersAmt + form16_1.Dedvi_AddAmt8; }

                        // The OTHERS record is written even when its total is 0. Like most VI-A
                        // records, it appears only when the regime is not "Y".
                        if (d80OthersAmt >= 0 && newTaxSlab != "Y")
                        {
                            sb.AppendLine("");
                            sr_no = sr_no + 1;
                            DEI = DEI + 1;
                            sb.Append(sr_no);
                            sb.Append(des);
                            sb.Append("C6A");
                            sb.Append(des);
                            sb.Append("1");
                            sb.Append(des);
                            sb.Append(iCount194p);
                            sb.Append(des);
                            sb.Append(DEI);
                            sb.Append(des);
                            sb.Append("OTHERS");
                            sb.Append(des);
                            // All three amount columns of the OTHERS row carry the same figure.
                            sb.Append(string.Format("{0:0.00}", d80OthersAmt) ?? "");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", d80OthersAmt) ?? "");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", d80OthersAmt) ?? "");
                            sb.Append(des);
                        }

                        // From here, each VI-A slot gets its row when its amount is zero or more
                        // and the regime is not new, so zero amounts still produce rows.
                        if (form16_1.DedVI_Addamt1 >= 0 && newTaxSlab!="Y")
                        {
                            sb.AppendLine("");
                            sr_no = sr_no + 1;
                            DEI = DEI + 1;
                            sb.Append(sr_no);
                            sb.Append(des);
                            sb.Append("C6A");
                            sb.Append(des);
                            sb.Append("1");
                            sb.Append(des);
                            sb.Append(iCount194p);
                            sb.Append(des);
                            sb.Append(DEI);
                            sb.Append(des);
                            sb.Append("80C");
                            sb.Append(des);
                            // 80C is capped on its own at gross total income, so dTotInc 120000
                            // with an amount of 150000 writes 120000.00 in both columns.
                            bool low = dTotInc < form16_1.DedVI_Addamt1;
                            sb.Append(string.Format("{0:0.00}", (low ? dTotInc : form16_1.DedVI_Addamt1)) ?? "");//ded u/s 80C
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", (low ? dTotInc : form16_1.DedVI_Addamt1)) ?? "");//ded u/s 80C
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                        }
                        if (form16_1.DedVI_Addamt2 >= 0 && newTaxSlab != "Y")
                        {
                            sb.AppendLine("");
                            sr_no = sr_no + 1;
                            DEI = DEI + 1;
                            sb.Append(sr_no);
                            sb.Append(des);
                            sb.Append("C6A");
                            sb.Append(des);
                            sb.Append("1");
                            sb.Append(des);
                            sb.Append(iCount194p);
                            sb.Append(des);
                            sb.Append(DEI);
                            sb.Append(des);
                            sb.Append("80CCC");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.DedVI_Addamt2) ?? "");//ded u/s 80CCC
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.DedVI_Addamt2) ?? "");//ded u/s 80CCC
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                        }
                        if (form16_1.DedVI_Addamt3 >= 0 && newTaxSlab != "Y")
                        {
                            sb.AppendLine("");
                            sr_no = sr_no + 1;
                            DEI = DEI + 1;
                            sb.Append(sr_no);
                            sb.Append(des);
                            sb.Append("C6A");
                            sb.Append(des);
                            sb.Append("1");
                            sb.Append(des);
                            sb.Append(iCount194p);
                            sb.Append(des);
                            sb.Append(DEI);
                            sb.Append(des);
                            sb.Append("80CCD(1)");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.DedVI_Addamt3) ?? ""); //ded u/s 80CCD(1)
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.DedVI_Addamt3) ?? "");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                        }
                        if (form16_1.DedVI_Addamt4 >= 0 && newTaxSlab != "Y")
                        {
                            sb.AppendLine("");
                            sr_no = sr_no + 1;
                            DEI = DEI + 1;
                            sb.Append(sr_no);
                            sb.Append(des);
                            sb.Append("C6A");
                            sb.Append(des);
                            sb.Append("1");
                            sb.Append(des);
                            sb.Append(iCount194p);
                            sb.Append(des);
                            sb.Append(DEI);
                            sb.Append(des);
                            sb.Append("80CCD(1B)");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.DedVI_Addamt4) ?? ""); //ded u/s 80CCD(1B)
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.DedVI_Addamt4) ?? "");
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                        }
                        // 80CCD(2) has no regime test, so it is written under both regimes
                        // whenever its amount is zero or more.
                        if (form16_1.DedVI_Addamt5 >= 0)
                        {
                            sb.AppendLine("");
                            sr_no = sr_no + 1;
                            DEI = DEI + 1;
                            sb.Append(sr_no);
                            sb.Append(des);
                            sb.Append("C6A");
                            sb.Append(des);
                            sb.Append("1");
                            sb.Append(des);
                            sb.Append(iCount194p);
                            sb.Append(des);
                            sb.Append(DEI);
                            sb.Append(des);
                            sb.Append("80CCD(2)");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.DedVI_Addamt5) ?? "");//ded u/s 80CCD(2)
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.DedVI_Addamt5) ?? "");//ded u/s 80CCD(2)
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                        }
                        if (form16_1.DedVI_Addamt6 >= 0 && newTaxSlab != "Y")
                        {
                            sb.AppendLine("");
                            sr_no = sr_no + 1;
                            DEI = DEI + 1;
                            sb.Append(sr_no);
                            sb.Append(des);
                            sb.Append("C6A");
                            sb.Append(des);
                            sb.Append("1");
                            sb.Append(des);
                            sb.Append(iCount194p);
                            sb.Append(des);
                            sb.Append(DEI);
                            sb.Append(des);
                            sb.Append("80D");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.DedVI_Addamt6) ?? "");//ded u/s 80D
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.DedVI_Addamt6) ?? "");//ded u/s 80D
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                        }
                        if (form16_1.DedVI_Addamt7 >= 0 && newTaxSlab != "Y")
                        {
                            sb.AppendLine("");
                            sr_no = sr_no + 1;
                            DEI = DEI + 1;
                            sb.Append(sr_no);
                            sb.Append(des);
                            sb.Append("C6A");
                            sb.Append(des);
                            sb.Append("1");
                            sb.Append(des);
                            sb.Append(iCount194p);
                            sb.Append(des);
                            sb.Append(DEI);
                            sb.Append(des);
                            sb.Append("80E");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.DedVI_Addamt7) ?? "");//ded u/s 80E
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.DedVI_Addamt7) ?? "");//ded u/s 80E
                            sb.Append(des);
                            sb.Append("");
                            sb.Append(des);
                        }
                        if (form16_1.Dedvi_AddAmt8 >= 0 && newTaxSlab != "Y")
                        {
                            sb.AppendLine("");
                            sr_no = sr_no + 1;
                            DEI = DEI + 1;
                            sb.Append(sr_no);
                            sb.Append(des);
                            sb.Append("C6A");
                            sb.Append(des);
                            sb.Append("1");
                            sb.Append(des);
                            sb.Append(iCount194p);
                            sb.Append(des);
                            sb.Append(DEI);
                            sb.Append(des);
                            sb.Append("80G");
                            sb.Append(des);
                            // Slot 8 is written as 80G only when its name is Ded.U/S 80G. Any
                            // other name, 80GGC included, gives 0.00 in all three columns.
                            sb.Append(string.Format("{0:0.00}", (form16_1.Dedvi_Aname8 == "Ded.U/S 80G") ? form16_1.Dedvi_AddAmt8 : 0) ?? "");//ded u/s 80G
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", (form16_1.Dedvi_Aname8 == "Ded.U/S 80G") ? form16_1.Dedvi_AddAmt8 : 0) ?? "");//ded u/s 80G
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", (form16_1.Dedvi_Aname8 == "Ded.U/S 80G") ? form16_1.Dedvi_AddAmt8 : 0) ?? "");
                            sb.Append(des);
                        }
                        if (form16_1.dedvi_addamt9 >= 0 && newTaxSlab != "Y")
                        {
                            sb.AppendLine("");
                            sr_no = sr_no + 1;
                            DEI = DEI + 1;
                            sb.Append(sr_no);
                            sb.Append(des);
                            sb.Append("C6A");
                            sb.Append(des);
                            sb.Append("1");
                            sb.Append(des);
                            sb.Append(iCount194p);
                            sb.Append(des);
                            sb.Append(DEI);
                            sb.Append(des);
                            sb.Append("80TTA");
                            sb.Append(des);
                            // After the 80TTB move above, slot 9 is 0 and this row shows 0.00.
                            sb.Append(string.Format("{0:0.00}", form16_1.dedvi_addamt9) ?? ""); //ded u/s 80TTA
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.dedvi_addamt9) ?? "");
                            sb.Append(des);
                            sb.Append(string.Format("{0:0.00}", form16_1.dedvi_addamt9) ?? "");
                            sb.Append(des);
                        }

                        // Every SD group except the last closes its line, so in quarter 4 the file
                        // ends without a trailing line break.
                        if (iCount194p < form16.Count)
                        {
                            sb.AppendLine("");
                        }
                    }
                }

                // filePath is joined to the file names by plain concatenation, so it needs its
                // trailing directory separator.
                if (!Directory.Exists(filePath))
                    Directory.CreateDirectory(filePath);

                // Any existing output is deleted first. StreamWriter with a path then creates the
                // file and writes it as UTF-8.
                if (File.Exists(filePath + fileName))
                    File.Delete(filePath + fileName);

                using (StreamWriter writer = new StreamWriter(filePath + fileName))
                {
                    writer.Write(sb.ToString());
                }

                // The old error log is always removed, so a run without problems leaves no log
                // behind.
                if (File.Exists(filePath + ErrorLogfileName))
                    File.Delete(filePath + ErrorLogfileName);

                // A new log is written only when sb1 has text, and only then is WarnMsg set. The
                // return value stays true either way.
                if (sb1.Length > 0)
                {
                    using (StreamWriter writer = new StreamWriter(filePath + ErrorLogfileName))
                    {
                        writer.Write(sb1.ToString());
                    }
                    WarnMsg = "Some details missing, please view the error log file.";
                }

                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
