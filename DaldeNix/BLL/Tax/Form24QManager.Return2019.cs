/*
 * Builds a delimited Form 24Q statement file for one company, financial year and quarter, and
 * writes it to disk together with an optional warning log. It loads the company, the signer, the
 * quarter's challans with their per-employee deduction rows, and the year's annual salary records.
 * It then appends records in a fixed order: one file header (FH), one batch header (BH), and one
 * challan record (CD) per challan followed by that challan's deductee rows (DD), or a single nil
 * challan when none exist. In quarter 4 it adds one salary detail record (SD) per employee, each
 * followed by its section 16 rows (S16) and Chapter VI-A rows (C6A). The whole body is built in
 * one StringBuilder and written only at the end, so the counts and totals in the batch header must
 * agree with the records appended after it. A second builder collects non-fatal warnings, such as
 * a missing PAN or a zero salary, which go to a separate log file.
 */
using SylaTec;
using SpineDBHelper;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using DaldeNix.DAL.Tax;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using static SylaTec.ExceptionHandler;
using BOCompany = DraroTro.BO.Company;
using BOEmployee = DraroTro.BO.Employee;
using BOExpenses = DraroTro.BO.Tax.Expenses;
using BOForm16 = DraroTro.BO.Tax.Form16;
using BOForm16B = DraroTro.BO.Tax.Form16B;
using BOForm16D = DraroTro.BO.Tax.Form16D;
using BOForm24Q = DraroTro.BO.Tax.Form24Q;
using BOSignature = DraroTro.BO.Tax.Signature;
using BOStandardFilters = DraroTro.BO.StandardFilters;
using BOSuperAnnuation = DraroTro.BO.Tax.SuperAnnuation;

namespace DaldeNix.BLL.Tax
{
    public partial class Form24QManager
    {
        #region Genepate 24Q 2019
        /// <summary>
        /// Returns true once the statement file has been written, whether or not warnings were
        /// logged. It returns false with ErrMsg set when deductor type A lacks a PAO or DDO code,
        /// and false with ErrMsg untouched when any exception is caught. WarnMsg is set only when
        /// the warning builder holds text. filePath is joined to the file names by plain string
        /// concatenation, so it must already end with a directory separator.
        /// </summary>
        public bool Generate24Q_2019(BOForm24Q objForm24Q, String filePath, String fileName, String ErrorLogfileName, ref String ErrMsg, ref String WarnMsg)
        {
            try
            {
                // Counts data records only. Label rows written in csv mode never advance it, and
                // every FH, BH, CD, DD, SD, S16 and C6A record takes the next value, so the first
                // column runs 1, 2, 3… across the whole file with no gaps.
                int lineNo = 0;
                String ProcessType = "SpinePayroll";
                // Any extension other than "csv" keeps "^" as the separator. The chosen value also
                // switches the label rows on or off, because every label block below is guarded by
                // delimter == ",".
                String delimter = "^";
                if (objForm24Q.Extension == "csv")
                {
                    delimter = ",";
                }
                // Copied once because the government-specific BH columns (state name, PAO, DDO,
                // ministry) test these values many times.
                string deductorType = objForm24Q.DeductorType;
                string ministryType = objForm24Q.MinistryType;
                string ministryTypeOther = objForm24Q.MinistryOtherType;

                // Assigned to the shared objExpensesDB field before any other work. The salary
                // detail loop relies on it to fetch each employee's rent and housing-loan expense
                // rows.
                objExpensesDB = new DaldeNix.DAL.Tax.ExpensesDB(mCompanyCode, objSpineUserIdentity);

                DraroTro.BO.StandardFilters ObjStandardFilters = new DraroTro.BO.StandardFilters();
                // Only the company id is set on the filter, so the Form16 list below covers every
                // employee of that company with a record in the year's date range.
                ObjStandardFilters.CompId = Convert.ToString(objForm24Q.CompId);

                // Joins the two year numbers as text, for example FromYear 2019 and ToYear 2020
                // give 20192020. That value is passed as a Double to the challan lookup.
                Int32 yrYear = Convert.ToInt32(objForm24Q.FromYear.ToString() + objForm24Q.ToYear);
                // Joins FromYear with the last two digits of ToYear, for example 2019 and 2020
                // give 201920. This compact year drives the regime ordering, the section and
                // minor-head switches in challan records, and the Financial Yr column of the batch
                // header.
                Int32 ToYr = Convert.ToInt32(objForm24Q.FromYear.ToString() + objForm24Q.ToYear.ToString().Substring(2));

                DraroTro.BLL.CompanyManager objCompMgr = new DraroTro.BLL.CompanyManager(objSpineUserIdentity);
                DraroTro.BO.Company ObjComp = objCompMgr.GetItem(objForm24Q.CompId);
                // In csv mode a comma inside an address part would split it into extra columns, so
                // commas in these five company address parts become spaces. The null-conditional
                // calls leave missing parts null. The change is made only on the loaded object,
                // not stored anywhere.
                if (delimter == "," && ObjComp != null)
                {
                    ObjComp.T_FlatNo = ObjComp.T_FlatNo?.Replace(",", " ");
                    ObjComp.T_Building = ObjComp.T_Building?.Replace(",", " ");
                    ObjComp.T_Address = ObjComp.T_Address?.Replace(",", " ");
                    ObjComp.T_Area = ObjComp.T_Area?.Replace(",", " ");
                    ObjComp.T_Road = ObjComp.T_Road?.Replace(",", " ");
                }

                SignatureManager objSignMgr = new SignatureManager(objSpineUserIdentity);
                // The signer record supplies the responsible person's name, designation, address,
                // contacts and PAN in the batch header.
                DraroTro.BO.Tax.Signature OBJSigner = objSignMgr.GetItem(objForm24Q.SignId);

                TDSChallanEntryManager objCE = new TDSChallanEntryManager(objSpineUserIdentity);
                // A null result, not an empty list, is what sends the code to the nil-challan
                // branch further down. A non-null list is looped even when it has no items.
                List<DraroTro.BO.Tax.Form16B> lstChalan = objCE.GetList((Double)(yrYear), objForm24Q.CompId, Convert.ToByte(objForm24Q.quarter));

                TaxProjectionManager otpm = new TaxProjectionManager(objSpineUserIdentity);
                Form16Manager OBJForm16Man = new Form16Manager(objSpineUserIdentity);
                // Covers the whole financial year, from the start of April of FromYear to the end
                // of March of ToYear. Each returned item becomes one SD record in quarter 4.
                List<DraroTro.BO.Tax.Form16> lstEmp = OBJForm16Man.GetList(ObjStandardFilters, CommonFunctions.GetStartDateOfMonth(CommonFunctions.MonthYear(objForm24Q.FromYear, 4)), CommonFunctions.GetLastDateOfMonth(CommonFunctions.MonthYear(objForm24Q.ToYear, 3)));

                // OrderBy is a stable sort, so employees are grouped by that year's regime flag
                // while keeping their original order inside each group. For example, a ToYr of
                // 201920 matches none of these branches, and the list keeps the order it was
                // returned in.
                if (ToYr == 202021 && lstEmp!=null)
                {
                    lstEmp = lstEmp.OrderBy(x => x.objEmployee.Taxregime_2021).ToList(); 
                }
                else if (ToYr == 202122 && lstEmp != null)
                {
                    lstEmp = lstEmp.OrderBy(x => x.objEmployee.Taxregime_2122).ToList();
                }
                else if (ToYr == 202223 && lstEmp != null)
                {
                    lstEmp = lstEmp.OrderBy(x => x.objEmployee.Taxregime_2223).ToList();
                }
                else if (ToYr == 202324 && lstEmp != null)
                {
                    lstEmp = lstEmp.OrderBy(x => x.objEmployee.Taxregime_2324).ToList();
                }
                else if (ToYr == 202425 && lstEmp != null)
                {
                    lstEmp = lstEmp.OrderBy(x => x.objEmployee.Taxregime_2425).ToList();
                }
                else if (ToYr == 202526 && lstEmp != null)
                {
                    lstEmp = lstEmp.OrderBy(x => x.objEmployee.Taxregime_2526).ToList();
                }
                else if (ToYr == 202627 && lstEmp != null)
                {
                    lstEmp = lstEmp.OrderBy(x => x.objEmployee.Taxregime_2627).ToList();
                }


                SpinePayCommon.BLL.AppSetUpManager objApp = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
                // Setup values from the "Form16" group. This method reads the PrevJob and
                // Form16Date entries from it.
                List<SpinePayCommon.BO.AppSetUp> lstApp = objApp.GetList("Form16", false);

                DraroTro.BLL.EmployeeInfo.PreviousJobSalaryManager objPrevJob = new DraroTro.BLL.EmployeeInfo.PreviousJobSalaryManager(objSpineUserIdentity);
                // The previous-job and superannuation lists are loaded once for all employees.
                // Each SD record later filters them in memory by employee code and year, instead
                // of querying once per employee.
                List<DraroTro.BO.EmployeeInfo.PreviousJobSalary> lstPrevJob = objPrevJob.GetList();

                SuperAnnuationManager objSup = new SuperAnnuationManager(objSpineUserIdentity);
                List<DraroTro.BO.Tax.SuperAnnuation> lstSup = objSup.GetList();

                Int32 Prev_ForYear = 0;
                Int32.TryParse(SpinePayCommon.BLL.AppSetUpManager.GetSetupValue(lstApp, "IncPrevSalForm24Q"), out Prev_ForYear);

                Int32 UsePrevJobSal = 0;
                // TryParse leaves 0 when the setting is missing or not numeric. A value of 1 makes
                // every SD record ignore the previous-employer salary and TDS carried on the
                // Form16 record. It also takes tax, surcharge and cess from the plain fields
                // instead of the WithPrev fields.
                Int32.TryParse(SpinePayCommon.BLL.AppSetUpManager.GetSetupValue(lstApp, "PrevJob"), out UsePrevJobSal);

                List<DraroTro.BO.Tax.Form16D> lstAllForm16D = null;
                // The deductee rows for every challan are fetched in one call by challan serial
                // number. When there are no challans the list stays null, and only the challan
                // loop reads it, which runs solely in the non-null case.
                if (lstChalan != null)
                {

                    List<int> lstSrNo = lstChalan.Select(a => a.sr_no).ToList();

                    lstAllForm16D = objCE.GetList16D(lstSrNo);

                }
                // sb holds the statement body. sb2 gathers warning lines, each separated by a
                // newline, that end up in the error log file.
                StringBuilder sb = new StringBuilder();

                StringBuilder sb2 = new StringBuilder();

                #region FH Header

                // The label list is rebuilt before each record group. Its order mirrors the column
                // order appended for that record type, so the csv label row sits over matching
                // columns.
                List<String> lstHeaderLables = new List<String>();
                lstHeaderLables.Add("Line Number");
                lstHeaderLables.Add("Record Type");
                lstHeaderLables.Add("File Type");
                lstHeaderLables.Add("Upload Type");
                lstHeaderLables.Add("File Creation Date");
                lstHeaderLables.Add("File Sequence No.");
                lstHeaderLables.Add("Uploader Type");
                lstHeaderLables.Add("TAN of Employer");
                lstHeaderLables.Add("Total No.of Batches");
                lstHeaderLables.Add("Name of Return Preparation Utility");
                lstHeaderLables.Add("Record Hash(Not applicable)");
                lstHeaderLables.Add("FVU Version(Not applicable)");
                lstHeaderLables.Add("File Hash(Not applicable)");
                lstHeaderLables.Add("Sam Version(Not applicable)");
                lstHeaderLables.Add("SAM Hash(Not applicable)");
                lstHeaderLables.Add("SCM Version(Not applicable)");
                lstHeaderLables.Add("SCM Hash(Not applicable)");
                lstHeaderLables.Add("Consolidated file hash");

                // Every label is followed by the delimiter, so a label row ends with a trailing
                // comma, just as most data records end with one.
                if (delimter == ",")
                {
                    foreach (String header in lstHeaderLables)
                    {
                        sb.Append(header);
                        sb.Append(delimter);
                    }
                    sb.AppendLine("");
                }
                // The FH record carries the file type and upload constants, the creation date, the
                // TAN, a batch count of "1" and the utility name from ProcessType. Empty columns
                // follow for the hash and version fields.
                lineNo = lineNo + 1;
                sb.Append(lineNo);
                sb.Append(delimter);
                sb.Append("FH");
                sb.Append(delimter);
                sb.Append("SL1");
                sb.Append(delimter);
                sb.Append("R");
                sb.Append(delimter);
                // The creation date comes from the local clock in ddMMyyyy form, so 5 March 2021
                // is written as 05032021.
                sb.Append(DateTime.Now.ToString("ddMMyyyy"));
                sb.Append(delimter);
                sb.Append("1");
                sb.Append(delimter);
                sb.Append("D");
                sb.Append(delimter);
                sb.Append(ObjComp.tan_no);
                sb.Append(delimter);
                // The batch count is fixed at 1 because exactly one BH record, batch number "1",
                // is written below. Every later record also carries batch "1".
                sb.Append("1");
                sb.Append(delimter);
                sb.Append(ProcessType);
                sb.Append(delimter);
                sb.Append("");
                sb.Append(delimter);
                sb.Append("");
                sb.Append(delimter);
                sb.Append("");
                sb.Append(delimter);
                sb.Append("");
                sb.Append(delimter);
                sb.Append("");
                sb.Append(delimter);
                sb.Append("");
                sb.Append(delimter);
                sb.Append("");
                sb.Append(delimter);
                sb.Append("");
                sb.AppendLine("");

                #endregion FH Header

                #region BH Header for 24Q

                lstHeaderLables = new List<String>();
                lstHeaderLables.Add("Line Number");
                lstHeaderLables.Add("Record Type");
                lstHeaderLables.Add("Batch Number");
                lstHeaderLables.Add("Count of Challan/transfer voucher Records");
                lstHeaderLables.Add("Form Number");
                lstHeaderLables.Add("Transaction Type   (Not applicable)");
                lstHeaderLables.Add("Batch Updation Indicator  (Not applicable)");
                lstHeaderLables.Add("Original Token Number (Token Number of Regular statement) - (Not applicable) of the statement");
                lstHeaderLables.Add("Token no.of previous regular statement(Form no. 24Q).");
                lstHeaderLables.Add("Token Number of the statement submitted -(Not applicable)");
                lstHeaderLables.Add("Token Number date - (Not applicable)");
                lstHeaderLables.Add("Last TAN of Deductor / Employer / Collector(Used for Verification) (Not applicable)");
                lstHeaderLables.Add("TAN of Deductor / Employer");
                lstHeaderLables.Add(" Receipt number(eight digit) provided by TIN");
                lstHeaderLables.Add("PAN of Deductor / Employer");
                lstHeaderLables.Add("Assessment Yr");
                lstHeaderLables.Add("Financial Yr");
                lstHeaderLables.Add("Period");
                lstHeaderLables.Add("Name of Employer / Deductor");
                lstHeaderLables.Add("Employer / Deductor Branch / Division");
                lstHeaderLables.Add("Employer / Deductor  Address1");
                lstHeaderLables.Add("Employer  / Deductor  Address2");
                lstHeaderLables.Add("Employer  / Deductor  Address3");
                lstHeaderLables.Add("Employer  / Deductor  Address4");
                lstHeaderLables.Add("Employer  / Deductor  Address5");
                lstHeaderLables.Add("Employer  / Deductor  State");
                lstHeaderLables.Add("Employer  / Deductor  PIN");
                lstHeaderLables.Add("Employer  / Deductor Email ID");
                lstHeaderLables.Add("Employer / Deductor's STD code");
                lstHeaderLables.Add("Employer  / Deductor 's Tel-Phone No.");
                lstHeaderLables.Add("Change of Address of employer / Deductor  since last Return");
                lstHeaderLables.Add("Deductor Type");
                lstHeaderLables.Add("Name of Person responsible for paying salary / Deduction");
                lstHeaderLables.Add("Designation of the Person responsible for paying salary / Deduction");
                lstHeaderLables.Add("Responsible Person's  Address1");
                lstHeaderLables.Add("Responsible Person's  Address2");
                lstHeaderLables.Add("Responsible Person's  Address3");
                lstHeaderLables.Add("Responsible Person's  Address4");
                lstHeaderLables.Add("Responsible Person's  Address5");
                lstHeaderLables.Add("Responsible Person's State");
                lstHeaderLables.Add("Responsible Person's PIN");
                lstHeaderLables.Add("Responsible Person's Email ID");
                lstHeaderLables.Add("Mobile number");
                lstHeaderLables.Add("Responsible Person's STD Code");
                lstHeaderLables.Add("Responsible Person's Tel - Phone No.");
                lstHeaderLables.Add("Change of Address of Responsible person since last Return");
                lstHeaderLables.Add("Batch Total of - Total of Deposit Amount as per Challan");
                lstHeaderLables.Add("Unmatched challan count");
                lstHeaderLables.Add("Count of Salary Details Records");
                lstHeaderLables.Add("Batch Total of - Gross Total Income as per Salary Detail");
                lstHeaderLables.Add("AO Approval");
                lstHeaderLables.Add("Whether regular statement for Form 24Q filed for earlier period");
                lstHeaderLables.Add("Last Deductor Type");
                lstHeaderLables.Add("State Name");
                lstHeaderLables.Add("PAO Code");
                lstHeaderLables.Add("DDO Code");
                lstHeaderLables.Add("Ministry Name");
                lstHeaderLables.Add("Ministry Name Other");
                lstHeaderLables.Add("PAN of Responsible Person");
                lstHeaderLables.Add("PAO Registration No");
                lstHeaderLables.Add("DDO Registration No");
                lstHeaderLables.Add("Employer / Deductor's STD code (Alternate)");
                lstHeaderLables.Add("Employer  / Deductor 's Tel - Phone No. (Alternate)");
                lstHeaderLables.Add("Employer / Deductor Email ID(Alternate)");
                lstHeaderLables.Add("Responsible Person's STD Code (Alternate)");
                lstHeaderLables.Add("Responsible Person's Tel - Phone No. (Alternate)");
                lstHeaderLables.Add("Responsible Person's Email ID (Alternate)");
                lstHeaderLables.Add("Account Office Identification Number (AIN) of PAO/ TO/ CDDO");
                lstHeaderLables.Add("Goods and Service Tax Number (GSTN)");
                lstHeaderLables.Add("Count of Section 194P Details  Records");
                lstHeaderLables.Add("Batch Total of - Gross Total Income as per Section 194P Detail Records");
                lstHeaderLables.Add("Record Hash  (Not applicable)");
                if (delimter == ",")
                {
                    foreach (String header in lstHeaderLables)
                    {
                        sb.Append(header);
                        sb.Append(delimter);
                    }
                    sb.AppendLine("");
                }

                // The BH record must follow the FH line directly. Its counts and totals describe
                // the CD and SD records appended after it.
                lineNo = lineNo + 1;
                sb.Append(lineNo);
                sb.Append(delimter);
                sb.Append("BH");
                sb.Append(delimter);
                sb.Append("1");
                sb.Append(delimter);
                // A null challan list writes "1" because the nil-challan branch then emits exactly
                // one CD record. Either way, this column equals the number of CD records in the
                // file.
                if (lstChalan != null)
                {
                    sb.Append(lstChalan.Count);
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append("1");
                    sb.Append(delimter);
                }
                sb.Append("24Q");
                sb.Append(delimter);
                // These three delimiters leave the transaction type, batch updation indicator and
                // original token columns empty, so the previous token number lands in its own
                // column.
                sb.Append(delimter);
                sb.Append(delimter);
                sb.Append(delimter);
                sb.Append(objForm24Q.PreviousAckNo);
                sb.Append(delimter);
                sb.Append(delimter);
                sb.Append(delimter);
                sb.Append(delimter);
                sb.Append(ObjComp.tan_no);
                sb.Append(delimter);
                sb.Append(delimter);
                sb.Append(ObjComp.pan_no);
                sb.Append(delimter);
                // The Assessment Yr column is built from ToYear and the last two digits of ToYear
                // + 1. For ToYear 2020 that gives "202021", and the next column receives ToYr, for
                // example 201920.
                String CalendarYear = string.Format("{0}{1}", objForm24Q.ToYear, (objForm24Q.ToYear + 1).ToString().Substring(2));
                sb.Append(CalendarYear);
                sb.Append(delimter);
                sb.Append(ToYr);
                sb.Append(delimter);
                // The period is written as "Q" plus the quarter number, for example Q3.
                sb.Append(string.Format("Q{0}", objForm24Q.quarter));
                sb.Append(delimter);
                sb.Append(ObjComp.com_name);
                sb.Append(delimter);
                sb.Append(OBJSigner.Branch);
                sb.Append(delimter);
                // Width caps used throughout: text of the limit length or longer is cut to its
                // first N characters, shorter text passes unchanged. Address parts get 25, PIN 6,
                // email and names 75, STD code 5, phone 10, designation 20. The Length calls mean
                // each field read this way must be non-null, or the exception path returns false.
                if (ObjComp.T_FlatNo.Length >= 25)
                {
                    sb.Append(ObjComp.T_FlatNo.Substring(0, 25));
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append(ObjComp.T_FlatNo);
                    sb.Append(delimter);
                }

                if (ObjComp.T_Building.Length >= 25)
                {
                    sb.Append(ObjComp.T_Building.Substring(0, 25));
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append(ObjComp.T_Building);
                    sb.Append(delimter);
                }

                if (ObjComp.T_Road.Length >= 25)
                {
                    sb.Append(ObjComp.T_Road.Substring(0, 25));
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append(ObjComp.T_Road);
                    sb.Append(delimter);
                }

                if (ObjComp.T_Area.Length >= 25)
                {
                    sb.Append(ObjComp.T_Area.Substring(0, 25));
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append(ObjComp.T_Area);
                    sb.Append(delimter);
                }

                if (ObjComp.T_City.Length >= 25)
                {
                    sb.Append(ObjComp.T_City.Substring(0, 25));
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append(ObjComp.T_City);
                    sb.Append(delimter);
                }
                // The state comes from the request object, not the company record, and the same
                // value is reused for the responsible person's state.
                sb.Append(objForm24Q.State);
                sb.Append(delimter);

                if (ObjComp.T_Pin.Length >= 6)
                {
                    sb.Append(ObjComp.T_Pin.Substring(0, 6));
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append(ObjComp.T_Pin);
                    sb.Append(delimter);
                }

                if (ObjComp.email.Length >= 75)
                {
                    sb.Append(ObjComp.email.Substring(0, 75));
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append(ObjComp.email);
                    sb.Append(delimter);
                }

                if (ObjComp.stdcode.Length >= 5)
                {
                    sb.Append(ObjComp.stdcode.Substring(0, 5));
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append(ObjComp.stdcode);
                    sb.Append(delimter);
                }
                if (ObjComp.phone.Length >= 10)
                {
                    sb.Append(ObjComp.phone.Substring(0, 10));
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append(ObjComp.phone);
                    sb.Append(delimter);
                }
                sb.Append(objForm24Q.RD_EmpAddChange);
                sb.Append(delimter);
                sb.Append(objForm24Q.DeductorType);
                sb.Append(delimter);
                // A missing company PAN or TAN only adds a warning. The file is still produced
                // with those columns empty.
                if (String.IsNullOrEmpty(ObjComp.tan_no) || String.IsNullOrEmpty(ObjComp.pan_no))
                {
                    sb2.Append("PAN / TAN of Company not entered.");
                }
                // "Y" fills the responsible-person columns with the signer's authorised name and
                // designation plus the company address. Any other value uses the signer's own
                // name, designation and address. Both branches append the same nine columns (name,
                // designation, five address parts, state, PIN), so the columns after this block
                // line up in either case.
                if (objForm24Q.RD_PayingIsEmployer == "Y")
                {
                    if (OBJSigner.AuthoName.Length >= 75)
                    {
                        sb.Append(OBJSigner.AuthoName.Substring(0, 75));
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(OBJSigner.AuthoName);
                        sb.Append(delimter);
                    }

                    if (OBJSigner.AuthoDesig.Length >= 20)
                    {
                        sb.Append(OBJSigner.AuthoDesig.Substring(0, 20));
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(OBJSigner.AuthoDesig);
                        sb.Append(delimter);
                    }

                    if (ObjComp.T_FlatNo.Length >= 25)
                    {
                        sb.Append(ObjComp.T_FlatNo.Substring(0, 25));
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(ObjComp.T_FlatNo);
                        sb.Append(delimter);
                    }

                    if (ObjComp.T_Building.Length >= 25)
                    {
                        sb.Append(ObjComp.T_Building.Substring(0, 25));
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(ObjComp.T_Building);
                        sb.Append(delimter);
                    }

                    if (ObjComp.T_Road.Length >= 25)
                    {
                        sb.Append(ObjComp.T_Road.Substring(0, 25));
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(ObjComp.T_Road);
                        sb.Append(delimter);
                    }

                    if (ObjComp.T_Area.Length >= 25)
                    {
                        sb.Append(ObjComp.T_Area.Substring(0, 25));
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(ObjComp.T_Area);
                        sb.Append(delimter);
                    }

                    if (ObjComp.T_City.Length >= 25)
                    {
                        sb.Append(ObjComp.T_City.Substring(0, 25));
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(ObjComp.T_City);
                        sb.Append(delimter);
                    }
                    sb.Append(objForm24Q.State);
                    sb.Append(delimter);
                    if (ObjComp.T_Pin.Length >= 6)
                    {
                        sb.Append(ObjComp.T_Pin.Substring(0, 6));
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(ObjComp.T_Pin);
                        sb.Append(delimter);
                    }
                }
                else
                {

                    // Each signer address part is capped at 25 characters like the company parts,
                    // and the signer PIN at 6.
                    if (OBJSigner.SignName.Length >= 75)
                    {
                        sb.Append(OBJSigner.SignName.Substring(0, 75));
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(OBJSigner.SignName);
                        sb.Append(delimter);
                    }

                    if (OBJSigner.SignDesig.Length >= 20)
                    {
                        sb.Append(OBJSigner.SignDesig.Substring(0, 20));
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(OBJSigner.SignDesig);
                        sb.Append(delimter);
                    }

                    if (OBJSigner.FlatNo.Length >= 25)
                    {
                        sb.Append(OBJSigner.FlatNo.Substring(0, 25));
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(OBJSigner.FlatNo);
                        sb.Append(delimter);
                    }

                    if (OBJSigner.Building.Length >= 25)
                    {
                        sb.Append(OBJSigner.Building.Substring(0, 25));
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(OBJSigner.Building);
                        sb.Append(delimter);
                    }

                    if (OBJSigner.Road.Length >= 25)
                    {
                        sb.Append(OBJSigner.Road.Substring(0, 25));
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(OBJSigner.Road);
                        sb.Append(delimter);
                    }

                    if (OBJSigner.Area.Length >= 25)
                    {
                        sb.Append(OBJSigner.Area.Substring(0, 25));
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(OBJSigner.Area);
                        sb.Append(delimter);
                    }

                    if (OBJSigner.City.Length >= 25)
                    {
                        sb.Append(OBJSigner.City.Substring(0, 25));
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(OBJSigner.City);
                        sb.Append(delimter);
                    }
                    sb.Append(objForm24Q.State);
                    sb.Append(delimter);
                    if (OBJSigner.Pincode.Length >= 6)
                    {
                        sb.Append(OBJSigner.Pincode.Substring(0, 6));
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(OBJSigner.Pincode);
                        sb.Append(delimter);
                    }
                }
                // Email, mobile, STD code and phone always come from the signer, whichever branch
                // filled the name and address.
                if (OBJSigner.Email.Length >= 75)
                {
                    sb.Append(OBJSigner.Email.Substring(0, 75));
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append(OBJSigner.Email);
                    sb.Append(delimter);
                }
                sb.Append(OBJSigner.Mobile);
                sb.Append(delimter);
                if (OBJSigner.STDCode.Length >= 5)
                {
                    sb.Append(OBJSigner.STDCode.Substring(0, 5));
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append(OBJSigner.STDCode);
                    sb.Append(delimter);
                }
                if (OBJSigner.Phone.Length > 10)
                {
                    sb.Append(OBJSigner.Phone.Substring(0, 10));
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append(OBJSigner.Phone);
                    sb.Append(delimter);
                }
                // The same address-change flag that was written for the employer is reused for the
                // responsible person.
                sb.Append(objForm24Q.RD_EmpAddChange);

                sb.Append(delimter);
                // Adds every stored component of every challan: tax, surcharge, cess, higher cess,
                // interest, others and late fee. For example, one challan with tax 1000.20, cess
                // 40 and fee 200 gives 1240.20. These are the stored values, whereas each CD
                // record writes tax, surcharge, cess, interest and others after rounding.
                Double TotalAmount = 0;
                if (lstChalan != null)
                {
                    TotalAmount = lstChalan.Sum(a => a.amt) + lstChalan.Sum(b => b.SurCharge) + lstChalan.Sum(c => c.Cess) + lstChalan.Sum(d => d.HCess) + lstChalan.Sum(e => e.Interest) + lstChalan.Sum(f => f.Others) + lstChalan.Sum(f => f.latefilefee);
                }
                sb.Append(string.Format("{0:0.00}", TotalAmount));
                sb.Append(delimter);
                // This extra delimiter leaves the unmatched challan count column empty.
                sb.Append(delimter);
                // In quarter 4 the salary record count is the number of employees, and the income
                // total sums bal4. This matches the SD loop, which writes one SD per employee with
                // bal4 in its gross total income column. Other quarters write "0" and an empty
                // total, since no SD records follow.
                if (objForm24Q.quarter == 4)
                {
                    Int32 CntForm16;
                    Double SumCntForm16;

                    {
                        CntForm16 = 0;
                        SumCntForm16 = 0;
                        if (lstEmp != null && lstEmp.Count > 0)
                        {
                            SumCntForm16 = lstEmp.Sum(a => a.bal4);
                            CntForm16 = lstEmp.Count;
                        }
                        sb.Append(CntForm16);
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", SumCntForm16));
                        sb.Append(delimter);
                    }
                }
                else
                {
                    sb.Append("0");
                    sb.Append(delimter);
                    sb.Append(delimter);
                }
                // AO approval is always "N". The next column holds the request's earlier-statement
                // flag, followed by an empty last deductor type.
                sb.Append("N");
                sb.Append(delimter);
                sb.Append(objForm24Q.RD_PreviousAck);// "N" whether 24q filled before
                sb.Append(delimter);
                sb.Append(delimter);

                // The state name is filled only for deductor types S, E, H and N. Every other type
                // gets an empty column.
                if (deductorType == "S" || deductorType == "E" || deductorType == "H" || deductorType == "N")
                {
                    sb.Append(objForm24Q.State);
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append(delimter);
                }
                // For type A an empty PAO code stops generation at once. Because the file is
                // written only at the end, nothing is created or deleted on disk when this returns
                // false.
                if (deductorType == "A" && ObjComp.PAOCode == "")
                {
                    ErrMsg = "PAO Code is mandatory for Deductor type central govt (A). Please update the Company Master.";
                    return false;
                }
                else if (deductorType == "A" || deductorType == "S" || deductorType == "D" || deductorType == "E" || deductorType == "G" || deductorType == "H" || deductorType == "L" || deductorType == "N")
                {
                    sb.Append(ObjComp.PAOCode);
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append(delimter);
                }
                // Same rule as for the PAO code: type A needs a non-empty DDO code, or the method
                // returns false with the message set.
                if (deductorType == "A" && ObjComp.DDOCode == "")
                {
                    ErrMsg = "DDO Code is Mandatory For Deductor type central govt (A). Please update the Company Master.";
                    return false;
                }
                else if (deductorType == "A" || deductorType == "S" || deductorType == "D" || deductorType == "E" || deductorType == "G" || deductorType == "H" || deductorType == "L" || deductorType == "N")
                {
                    sb.Append(ObjComp.DDOCode);
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append(delimter);
                }
                // The ministry column follows the same eight deductor types as the PAO and DDO
                // columns.
                if (deductorType == "A" || deductorType == "S" || deductorType == "D" || deductorType == "E" || deductorType == "G" || deductorType == "H" || deductorType == "L" || deductorType == "N")
                {
                    sb.Append(ministryType);
                    sb.Append(delimter);
                }
                else
                {
                    sb.Append(delimter);
                }
                if (deductorType == "A" || deductorType == "S" || deductorType == "D" || deductorType == "E" || deductorType == "G" || deductorType == "H" || deductorType == "L" || deductorType == "N")
                {

                    // Only when ministryType equals "99" is the Ministry Name Other column filled
                    // with the free-text value. In every other case it stays empty.
                    if (ministryType == "99")
                    {
                        sb.Append(ministryTypeOther);
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append(delimter);
                    }
                }
                else
                {
                    sb.Append(delimter);
                }
                // The responsible person's PAN comes from the signer. If it is empty a warning
                // line is added, but the column is still written empty and generation continues.
                sb.Append(OBJSigner.PanNo);
                sb.Append(delimter);
                // if Pan no for Signature is not available
                if (String.IsNullOrEmpty(OBJSigner.PanNo))
                {
                    if (sb2.Length > 0)
                    {
                        sb2.Append(Environment.NewLine);
                    }
                    sb2.Append("Pan no for Signature is not available.");
                }

                // Nine empty columns follow, matching the label list: PAO and DDO registration
                // numbers, six alternate contact fields and the AIN. The GSTN is written after
                // them.
                sb.Append(delimter);
                sb.Append(delimter);
                sb.Append(delimter);
                sb.Append(delimter);
                sb.Append(delimter);
                sb.Append(delimter);
                sb.Append(delimter);
                sb.Append(delimter);
                sb.Append(delimter);

                sb.Append(ObjComp.Gstn);

                sb.Append(delimter);
                // The two section 194P columns are "0" and "0.00" in quarter 4 and empty in other
                // quarters. The trailing delimiter then leaves the record hash empty before the
                // line ends.
                if (objForm24Q.quarter == 4)
                {
                    sb.Append(0);
                }
                else
                {
                    sb.Append("");
                }
                sb.Append(delimter);
                if (objForm24Q.quarter == 4)
                {

                    sb.Append(string.Format("{0:0.00}", 0));
                }
                else
                {
                    sb.Append("");
                }
                sb.Append(delimter);
                sb.AppendLine("");

                #endregion BH Header for 24Q

                #region 6B Header

                lstHeaderLables = new List<String>();
                lstHeaderLables.Add("Line Number");
                lstHeaderLables.Add("Record Type");
                lstHeaderLables.Add("Batch Number");
                lstHeaderLables.Add("Challan-Detail Record Number");
                lstHeaderLables.Add("Count of Deductee / Party Records");
                lstHeaderLables.Add("NIL Challan Indicator");
                lstHeaderLables.Add("Challan Updation Indicator  (Not applicable)");
                lstHeaderLables.Add("Filler 2  (Not applicable)");
                lstHeaderLables.Add("Filler 3  (Not applicable)");
                lstHeaderLables.Add("Filler 4  (Not applicable)");
                lstHeaderLables.Add("Last Challan Serial No. ( Used for Verification) (Not applicable)");
                lstHeaderLables.Add("Bank Challan No");
                lstHeaderLables.Add("Last Transfer Voucher No ( Used for Verification)  (Not applicable)");
                lstHeaderLables.Add("DDO Serial No.of Form No. 24G");
                lstHeaderLables.Add("Last Bank - Branch Code / Form 24G Receipt Number(Used for Verification) (Not applicable)");
                lstHeaderLables.Add("Bank - Branch Code / Form 24G Receipt Number");
                lstHeaderLables.Add("Last Date of 'Bank Challan / Transfer Voucher ( Used for Verification)  (Not applicable)");
                lstHeaderLables.Add("Date of 'Bank Challan / Transfer Voucher'");
                lstHeaderLables.Add("Filler 5  (Not applicable)");
                lstHeaderLables.Add("Filler 6  (Not applicable)");
                lstHeaderLables.Add("Section");
                lstHeaderLables.Add("'Oltas TDS / TCS - Income Tax '");
                lstHeaderLables.Add("'Oltas TDS / TCS - Surcharge '");
                lstHeaderLables.Add("'Oltas TDS / TCS - Cess'");
                lstHeaderLables.Add("Oltas TDS / TCS - Interest Amount");
                lstHeaderLables.Add("Oltas TDS / TCS - Others (amount)");
                lstHeaderLables.Add("Total of Deposit Amount as per Challan/Transfer Voucher Number  (  'Oltas TDS/ TCS - Income Tax ' +  'Oltas TDS / TCS - Surcharge ' +  'Oltas TDS/ TCS - Cess'  +  Oltas TDS/ TCS - Interest Amount + Fee + Oltas TDS/ TCS - Others (amount)");
                lstHeaderLables.Add("Last Total of Deposit Amount as per Challan ( Used for Verification)");
                lstHeaderLables.Add("Total Tax Deposit Amount as per deductee annexure  (Total Sum of 324)\t'TDS / TCS - Income Tax '\t'TDS / TCS - Surcharge '\t'TDS / TCS - Cess'");
                lstHeaderLables.Add("TDS / TCS -Income Tax");
                lstHeaderLables.Add("TDS / TCS -Surcharge");
                lstHeaderLables.Add("TDS / TCS - Cess");
                lstHeaderLables.Add("Sum of 'Total Income Tax Deducted at Source' (TDS/ TCS - Income Tax + TDS/TCS - Cess )");
                lstHeaderLables.Add("TDS / TCS - Interest Amount");
                lstHeaderLables.Add("TDS / TCS - Others (amount)");
                lstHeaderLables.Add("Cheque / DD No. (if any)");
                lstHeaderLables.Add("By Book entry /Cash");
                lstHeaderLables.Add("Remarks");
                lstHeaderLables.Add("Fee");
                lstHeaderLables.Add("Minor Head of Challan");
                lstHeaderLables.Add("Record Hash  (Not applicable)");

                if (delimter == ",")
                {
                    foreach (String header in lstHeaderLables)
                    {
                        sb.Append(header);
                        sb.Append(delimter);
                    }
                    sb.AppendLine("");
                }

                // BD is the serial number of the challan within the batch. It also links each DD
                // row back to its challan.
                Int32 BD = 0;

                if (lstChalan != null)
                {
                    foreach (DraroTro.BO.Tax.Form16B objChalan in lstChalan)
                    {
                        lineNo = lineNo + 1;
                        BD = BD + 1;
                        // Picks the deductee rows whose form16b_sr_no equals this challan's sr_no.
                        // Their count CD goes into the deductee count column, and the rows are
                        // later numbered 1 to CD.
                        List<DraroTro.BO.Tax.Form16D> LstOneForm16D = lstAllForm16D.Where(a => a.form16b_sr_no == objChalan.sr_no).ToList();
                        Int32 CD = LstOneForm16D.Count();
                        sb.Append(lineNo);
                        sb.Append(delimter);
                        sb.Append("CD");
                        sb.Append(delimter);
                        sb.Append("1");
                        sb.Append(delimter);
                        sb.Append(BD);
                        sb.Append(delimter);
                        sb.Append(CD);
                        sb.Append(delimter);

                        // "N" marks a real, non-nil challan. The five delimiters after it leave
                        // the updation and filler columns empty.
                        sb.Append("N");
                        sb.Append(delimter);
                        sb.Append(delimter);
                        sb.Append(delimter);
                        sb.Append(delimter);
                        sb.Append(delimter);
                        sb.Append(delimter);
                        // Only the first 5 characters of the challan number are written, and
                        // ChallanNo must be non-null.
                        if (objChalan.ChallanNo.Length >= 5)
                        {
                            sb.Append(objChalan.ChallanNo.Substring(0, 5));
                            sb.Append(delimter);
                        }
                        else
                        {
                            sb.Append(objChalan.ChallanNo);
                            sb.Append(delimter);
                        }
                        sb.Append(delimter);
                        sb.Append(delimter);
                        sb.Append(delimter);
                        // The branch code is normalised to 7 characters: a longer value is cut, a
                        // shorter one is padded with leading zeros, so "1234" becomes "0001234".
                        if (objChalan.BSRCode.Length >= 7)
                        {
                            sb.Append(objChalan.BSRCode.Substring(0, 7));
                            sb.Append(delimter);
                        }
                        else
                        {
                            sb.Append(objChalan.BSRCode.PadLeft(7, '0'));
                            sb.Append(delimter);
                        }
                        sb.Append(delimter);
                        // The challan date is written in ddMMyyyy form. The two delimiters after
                        // it leave the following filler columns empty.
                        sb.Append(objChalan.dt.ToString("ddMMyyyy"));
                        sb.Append(delimter);
                        sb.Append(delimter);
                        sb.Append(delimter);
                        // The section column gets "92B" only when ToYr is 201213 or earlier. DD
                        // records use the opposite switch, writing "92B" only for later years.
                        if (ToYr <= 201213)
                        {
                            sb.Append("92B");
                            sb.Append(delimter);
                        }
                        else
                        {
                            sb.Append(delimter);
                        }

                        // Adding 0.49 before rounding to zero decimals pushes most fractions up.
                        // For example 1000.20 becomes 1000.69 and rounds to 1001, while an exact
                        // 1000.00 becomes 1000.49 and stays 1000.
                        Double temp = (objChalan.amt) + 0.49;
                        Double val = CommonFunctions.RoundOff(temp, 0);
                        sb.Append(string.Format("{0:0.00}", val));
                        sb.Append(delimter);

                        Double temp1 = (objChalan.SurCharge) + 0.49;
                        Double val1 = CommonFunctions.RoundOff(temp1, 0);
                        sb.Append(string.Format("{0:0.00}", val1));
                        sb.Append(delimter);

                        // Cess and higher cess are merged into one cess figure before rounding, so
                        // cess 40 and higher cess 0.30 give 40.79, written as 41.00.
                        Double temp3 = objChalan.Cess + objChalan.HCess + 0.49;
                        Double val3 = CommonFunctions.RoundOff(temp3, 0);
                        sb.Append(string.Format("{0:0.00}", val3));
                        sb.Append(delimter);

                        Double temp2 = (objChalan.Interest) + 0.49;
                        Double val2 = CommonFunctions.RoundOff(temp2, 0);
                        sb.Append(string.Format("{0:0.00}", val2));
                        sb.Append(delimter);

                        Double temp4 = (objChalan.Others) + 0.49;
                        Double val4 = CommonFunctions.RoundOff(temp4, 0);
                        sb.Append(string.Format("{0:0.00}", val4));
                        sb.Append(delimter);

                        // The deposit total adds the five rounded components to the late fee,
                        // which is not rounded. For example 1001 + 0 + 41 + 0 + 0 + 200 gives
                        // 1242.00.
                        double total = val + val1 + val3 + val2 + val4 + objChalan.latefilefee;
                        sb.Append(string.Format("{0:0.00}", total));
                        sb.Append(delimter);
                        // This extra delimiter leaves the last-total verification column empty.
                        // The annexure total after it uses the stored, unrounded tax, surcharge,
                        // cess and higher cess.
                        sb.Append(delimter);

                        double TAmt = objChalan.amt + objChalan.SurCharge + objChalan.Cess + objChalan.HCess;
                        sb.Append(string.Format("{0:0.00}", TAmt));
                        sb.Append(delimter);

                        sb.Append(string.Format("{0:0.00}", objChalan.amt));
                        sb.Append(delimter);

                        sb.Append(string.Format("{0:0.00}", objChalan.SurCharge));
                        sb.Append(delimter);

                        sb.Append(string.Format("{0:0.00}", (objChalan.Cess + objChalan.HCess)));
                        sb.Append(delimter);

                        // The sum of tax, surcharge and both cess values is written a second time,
                        // for the "Total Income Tax Deducted at Source" column.
                        double TaxCess = objChalan.amt + objChalan.SurCharge + objChalan.Cess + objChalan.HCess;
                        sb.Append(string.Format("{0:0.00}", TaxCess));
                        sb.Append(delimter);

                        sb.Append(string.Format("{0:0.00}", objChalan.Interest));
                        sb.Append(delimter);

                        sb.Append(string.Format("{0:0.00}", objChalan.Others));
                        sb.Append(delimter);

                        // A cheque number is written only for challans that are not book entries,
                        // not cash and not e-payments. Each of those three cases leaves the column
                        // empty.
                        if (objChalan.BookEntry == "Y")
                        {
                            sb.Append(delimter);// Cheque / DD No. (if any)
                        }
                        else if (objChalan.PayMode == "Cash")
                        {
                            sb.Append("");
                            sb.Append(delimter);// Cheque / DD No. (if any)
                        }
                        else if (objChalan.Epayment == 1)
                        {
                            sb.Append(delimter);// Cheque / DD No. (if any)
                        }
                        else
                        {
                            // For ToYr 201213 an empty cheque number writes just the delimiter.
                            // Any other case writes chqno as stored.
                            if (objChalan.chqno == "" && ToYr == 201213)
                            {
                                sb.Append(delimter);
                            }
                            else
                            {
                                sb.Append(objChalan.chqno);
                                sb.Append(delimter);// Cheque / DD No. (if any)
                            }
                        }
                        // The book-entry flag is copied as stored. Then come an empty remarks
                        // column and the late fee with two decimals.
                        sb.Append(objChalan.BookEntry);// By Book entry /Cash
                        sb.Append(delimter);
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", (objChalan.latefilefee)));
                        sb.Append(delimter);
                        // The minor head column is left empty for ToYr 201213 and is "200" for
                        // every other year.
                        if (ToYr == 201213)
                        {
                            sb.Append("");
                        }
                        else
                        {
                            sb.Append("200");
                        }
                        sb.Append(delimter);

                        // DD numbering restarts at 1 for each challan.
                        Int32 CD1 = 0;
                        // The CD line is ended here only when deductee rows follow. In csv mode a
                        // DD label row is then written before each such group. A challan with no
                        // DD rows leaves its line open until the BD check below ends it.
                        if (LstOneForm16D.Count > 0)
                        {
                            sb.AppendLine("");
                            #region 16D Header
                            lstHeaderLables = new List<String>();
                            lstHeaderLables.Add("Line Number");
                            lstHeaderLables.Add("Record Type");
                            lstHeaderLables.Add("Batch Number");
                            lstHeaderLables.Add("Challan-Detail Record Number");
                            lstHeaderLables.Add("Deductee / Party Detail Record No");
                            lstHeaderLables.Add("Mode");
                            lstHeaderLables.Add("Employee Serial No (Employee Reference Number provided by Employer)");
                            lstHeaderLables.Add("Deductee / Party Code  (Not applicable)");
                            lstHeaderLables.Add("Last Employee / Party  PAN ( Used for Verification)  (Not applicable)");
                            lstHeaderLables.Add("Employee PAN ");
                            lstHeaderLables.Add("Last  Employee/Party PAN Ref. No. (Not applicable)");
                            lstHeaderLables.Add("PAN Ref. No.");
                            lstHeaderLables.Add("Name of Employee / Party");
                            lstHeaderLables.Add("TDS / TCS -Income Tax for the period");
                            lstHeaderLables.Add("TDS / TCS -Surcharge  for the period");
                            lstHeaderLables.Add("TDS / TCS -Cess");
                            lstHeaderLables.Add("Total Income Tax Deducted at Source (TDS / TCS Income Tax+ TDS / TCS Surcharge + TDS / TCS -Cess)");
                            lstHeaderLables.Add("Last Total Income Tax Deducted at Source (Income Tax +Surcharge+Cess)  ( Used for Verification)  (Not applicable)");
                            lstHeaderLables.Add("Total Tax Deposited");
                            lstHeaderLables.Add("Last Total Tax Deposited  ( Used for Verification)  (Not applicable)");
                            lstHeaderLables.Add("Total Value of Purchase  (Not applicable)");
                            lstHeaderLables.Add("Amount of Payment  / Credit (Rs.)");
                            lstHeaderLables.Add("Date on which Amount paid / Credited");
                            lstHeaderLables.Add("Date on which tax Deducted");
                            lstHeaderLables.Add("Date of Deposit");
                            lstHeaderLables.Add("Rate at which Tax Deducted / Collected (Not applicable)");
                            lstHeaderLables.Add("Grossing up Indicator  (Not applicable)");
                            lstHeaderLables.Add("Book Entry / Cash Indicator  (Not applicable)");

                            lstHeaderLables.Add("Date of furnishing Tax Deduction Certificate  (Not applicable)");
                            lstHeaderLables.Add("Remarks 1 (Reason for non-deduction / lower deduction/ higher deduction)");
                            lstHeaderLables.Add("Remarks  (For future use)");
                            lstHeaderLables.Add("Remarks   (For future use)");
                            lstHeaderLables.Add("Section Code under which payment made");
                            lstHeaderLables.Add("Certificate number issued by the Assessing Officer u/s 197 for non-deduction/lower deduction.");
                            lstHeaderLables.Add("Filler 1");
                            lstHeaderLables.Add("Filler 2");
                            lstHeaderLables.Add("Filler 3");
                            lstHeaderLables.Add("Filler 4");
                            lstHeaderLables.Add("Filler 5");
                            lstHeaderLables.Add("Filler 6");
                            lstHeaderLables.Add("Filler 7");
                            lstHeaderLables.Add("Filler 8");
                            lstHeaderLables.Add("Filler 9");
                            lstHeaderLables.Add("Filler 10");
                            lstHeaderLables.Add("Filler 11");
                            lstHeaderLables.Add("Filler 12");
                            lstHeaderLables.Add("Filler 13");
                            lstHeaderLables.Add("Filler 14");
                            lstHeaderLables.Add("Filler 15");
                            lstHeaderLables.Add("Filler 16");
                            lstHeaderLables.Add("Filler 17");
                            lstHeaderLables.Add("Filler 18");
                            lstHeaderLables.Add("Filler 19");
                            lstHeaderLables.Add("Record Hash  (Not applicable");
                            if (delimter == ",")
                            {
                                foreach (String header in lstHeaderLables)
                                {
                                    sb.Append(header);
                                    sb.Append(delimter);
                                }
                                sb.AppendLine("");
                            }
                            #endregion 16D Header
                        }

                        foreach (DraroTro.BO.Tax.Form16D objChalan16D in LstOneForm16D)
                        {
                            lineNo = lineNo + 1;
                            CD1 = CD1 + 1;
                            sb.Append(lineNo);
                            sb.Append(delimter);
                            sb.Append("DD");
                            sb.Append(delimter);
                            sb.Append("1");
                            sb.Append(delimter);
                            sb.Append(BD);
                            sb.Append(delimter);
                            sb.Append(CD1);
                            sb.Append(delimter);
                            // Every deductee row is written with mode "O", the employee's internal
                            // code, and the challan serial BD that ties it to the CD above.
                            sb.Append("O");
                            sb.Append(delimter);
                            sb.Append(objChalan16D.objEmployee.emp_code);
                            sb.Append(delimter);
                            // The employee's emp_t_code is filled here only when the request asks
                            // for employee codes and the quarter is 4. Otherwise the column is
                            // empty.
                            if (objForm24Q.chkShowEmpCode && objForm24Q.quarter == 4)
                            {
                                sb.Append(objChalan16D.objEmployee.emp_t_code);
                                sb.Append(delimter);
                            }
                            else
                            {
                                sb.Append(""); //Should be blank
                                sb.Append(delimter);
                            }
                            sb.Append("");//Should be blank
                            sb.Append(delimter);
                            // A PAN longer than 10 characters is cut to 10. An empty PAN writes
                            // the PANNOTAVBL placeholder and logs the employee name, code, challan
                            // number and date.
                            if (!string.IsNullOrEmpty(objChalan16D.objEmployee.Pan_no_new))
                            {
                                if (objChalan16D.objEmployee.Pan_no_new.Length > 10)
                                {
                                    sb.Append(objChalan16D.objEmployee.Pan_no_new.Substring(0, 10));
                                    sb.Append(delimter);
                                }
                                else
                                {
                                    sb.Append(objChalan16D.objEmployee.Pan_no_new);
                                    sb.Append(delimter);
                                }
                            }
                            else
                            {
                                sb.Append("PANNOTAVBL");
                                sb.Append(delimter);
                                if (sb2.Length > 0)
                                {
                                    sb2.Append(Environment.NewLine);
                                }
                                sb2.Append("PAN # NOT AVAILABLE : Emp Code :" + objChalan16D.objEmployee.emp_name + "-" + objChalan16D.objEmployee.emp_t_code + ", Challan no : " + objChalan.ChallanNo + ", Date : " + CommonFunctions.FormatDate(objChalan.dt, 0) + ".");

                            }
                            sb.Append("");//Should be blank
                            sb.Append(delimter);
                            sb.Append("");//Should be blank
                            sb.Append(delimter);
                            // The name is capped at 75 characters, and emp_name must be non-null
                            // because its Length is read.
                            if (objChalan16D.objEmployee.emp_name.Length > 75)
                            {
                                sb.Append(objChalan16D.objEmployee.emp_name.Substring(0, 75));
                                sb.Append(delimter);
                            }
                            else
                            {
                                sb.Append(objChalan16D.objEmployee.emp_name);
                                sb.Append(delimter);
                            }

                            // Adjustment amounts are subtracted from tax and cess. For example Amt
                            // 5000, Adjamt 500, Cess 200, Adjcess 20, HCess 0 and SurCharge 0 give
                            // 4500.00, 0.00 and 180.00.
                            sb.Append(string.Format("{0:0.00}", objChalan16D.Amt - objChalan16D.Adjamt));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objChalan16D.SurCharge));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objChalan16D.Cess - objChalan16D.Adjcess + objChalan16D.HCess));
                            sb.Append(delimter);
                            // The deducted total is tax plus surcharge plus cess after the
                            // adjustments, 4680.00 in the example above. The same figure is
                            // written again as Total Tax Deposited, with an empty verification
                            // column between them.
                            Double Tds = (objChalan16D.Amt - objChalan16D.Adjamt + objChalan16D.SurCharge + objChalan16D.Cess - objChalan16D.Adjcess + objChalan16D.HCess);
                            sb.Append(string.Format("{0:0.00}", Tds));
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            Double TotalTDS = (objChalan16D.Amt - objChalan16D.Adjamt + objChalan16D.SurCharge + objChalan16D.Cess - objChalan16D.Adjcess + objChalan16D.HCess);
                            sb.Append(string.Format("{0:0.00}", TotalTDS));
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            // The amount paid is written only when positive. Zero or negative
                            // writes 0.00 and adds a "Salary Paid is ZERO" warning, but the row is
                            // still kept.
                            if (objChalan16D.TaxIncome > 0)
                            {
                                sb.Append(string.Format("{0:0.00}", objChalan16D.TaxIncome));
                                sb.Append(delimter);
                            }
                            else
                            {
                                sb.Append(string.Format("{0:0.00}", 0));
                                sb.Append(delimter);
                                if (sb2.Length > 0)
                                {
                                    sb2.Append(Environment.NewLine);
                                }
                                sb2.Append(string.Format("Salary Paid is ZERO : {0}-{1}, Challan no : {2}, Date : {3}.", objChalan16D.objEmployee.emp_name, objChalan16D.objEmployee.emp_t_code, objChalan.ChallanNo, objChalan.dt));
                            }
                            // The challan's DepDate fills both the paid/credited date and the
                            // deducted date. The challan date dt fills the date of deposit.
                            sb.Append(objChalan.DepDate.ToString("ddMMyyyy"));
                            sb.Append(delimter);
                            sb.Append(objChalan.DepDate.ToString("ddMMyyyy"));
                            sb.Append(delimter);
                            sb.Append(objChalan.dt.ToString("ddMMyyyy"));
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            // Only the reasons A, B or C, in any case, are written, always in
                            // upper case. Any other value leaves the column empty. Reason must be
                            // non-null because ToUpper is called on it.
                            if (objChalan16D.Reason.ToUpper() == "A" || objChalan16D.Reason.ToUpper() == "B" || objChalan16D.Reason.ToUpper() == "C")
                            {
                                sb.Append(objChalan16D.Reason.ToUpper());
                                sb.Append(delimter);
                            }
                            else
                            {
                                sb.Append("");
                                sb.Append(delimter);
                            }

                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);

                            // The section code switch here is the reverse of the CD record: years
                            // after 201213 get "92B" and earlier years get an empty column.
                            if (ToYr <= 201213)
                            {
                                sb.Append("");
                                sb.Append(delimter);
                            }
                            else
                            {
                                sb.Append("92B");
                                sb.Append(delimter);
                            }

                            // The certificate number and every filler column after the section
                            // code are written empty, each followed by a delimiter.
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");//Should be blank
                            sb.Append(delimter);

                            // A line break is added only between DD rows of the same challan. The
                            // last row is ended by the BD check or the final AppendLine after the
                            // challan block.
                            if (CD1 < LstOneForm16D.Count)
                            {
                                sb.AppendLine("");
                            }
                        }
                        // Ends the current CD or DD line only when more challans follow. The last
                        // challan's line is ended once after the loop.
                        if (BD < lstChalan.Count)
                        {
                            sb.AppendLine("");
                        }
                    }
                }
                else
                {
                    // With no challan list, a single nil CD is written: deductee count "0", NIL
                    // indicator "Y", and empty bank and challan columns. This matches the "1"
                    // written as the challan count in the batch header.
                    lineNo = lineNo + 1;
                    BD = BD + 1;

                    sb.Append(lineNo);
                    sb.Append(delimter);
                    sb.Append("CD");
                    sb.Append(delimter);
                    sb.Append("1");
                    sb.Append(delimter);
                    sb.Append(BD);
                    sb.Append(delimter);
                    sb.Append("0");
                    sb.Append(delimter);
                    sb.Append("Y");
                    sb.Append(delimter);
                    sb.Append("");
                    sb.Append(delimter);
                    sb.Append("");
                    sb.Append(delimter);
                    sb.Append("");
                    sb.Append(delimter);
                    sb.Append("");
                    sb.Append(delimter);
                    sb.Append("");
                    sb.Append(delimter);
                    sb.Append("");
                    sb.Append(delimter);
                    sb.Append("");
                    sb.Append(delimter);
                    sb.Append("");
                    sb.Append(delimter);
                    sb.Append("");
                    sb.Append(delimter);
                    sb.Append("");
                    sb.Append(delimter);
                    sb.Append("");
                    sb.Append(delimter);

                    // The date column combines a fixed day-month prefix with the year in ddMMyyyy
                    // form. Quarter 1 of FromYear 2019 gives 30062019, and quarter 4 uses FromYear
                    // + 1, giving 31032020.
                    if (objForm24Q.quarter == 1)
                    {
                        sb.Append("3006" + objForm24Q.FromYear);
                        sb.Append(delimter);
                    }
                    else if (objForm24Q.quarter == 2)
                    {
                        sb.Append("3009" + objForm24Q.FromYear);
                        sb.Append(delimter);
                    }
                    else if (objForm24Q.quarter == 3)
                    {
                        sb.Append("3112" + objForm24Q.FromYear);
                        sb.Append(delimter);
                    }
                    else if (objForm24Q.quarter == 4)
                    {
                        sb.Append("3103" + (objForm24Q.FromYear + 1));
                        sb.Append(delimter);
                    }

                    sb.Append("");
                    sb.Append(delimter);
                    sb.Append("");
                    sb.Append(delimter);
                    // Same section switch as a real challan: "92B" only when ToYr is 201213 or
                    // earlier.
                    if (ToYr <= 201213)
                    {
                        sb.Append("92B");
                        sb.Append(delimter);
                    }
                    else
                    {
                        sb.Append("");
                        sb.Append(delimter);
                    }


                    // Every amount column of the nil challan is 0.00, with empty columns where a
                    // real challan leaves a verification or remarks field.
                    sb.Append("0.00");
                    sb.Append(delimter);
                    sb.Append("0.00");
                    sb.Append(delimter);
                    sb.Append("0.00");
                    sb.Append(delimter);
                    sb.Append("0.00");
                    sb.Append(delimter);
                    sb.Append("0.00");
                    sb.Append(delimter);
                    sb.Append("0.00");
                    sb.Append(delimter);
                    sb.Append("");
                    sb.Append(delimter);
                    sb.Append("0.00");
                    sb.Append(delimter);
                    sb.Append("0.00");
                    sb.Append(delimter);
                    sb.Append("0.00");
                    sb.Append(delimter);
                    sb.Append("0.00");
                    sb.Append(delimter);
                    sb.Append("0.00");
                    sb.Append(delimter);
                    sb.Append("0.00");
                    sb.Append(delimter);
                    sb.Append("0.00");
                    sb.Append(delimter);
                    sb.Append(delimter);
                    sb.Append(delimter);
                    sb.Append(delimter);
                    sb.Append("0.00");
                    sb.Append(delimter);
                    sb.Append(delimter);
                }
                // Ends the last challan or deductee line so the salary block starts on a new line.
                // In quarters 1 to 3 this is the last line break in the file.
                sb.AppendLine("");

                #endregion 6B Header

                #region 24Q
                // GD is the serial number of the salary detail record. It also ties each S16 and
                // C6A row to its SD.
                Int32 GD = 0;

                // Salary detail records are written only in quarter 4 and only when the Form16
                // list is non-null. Other quarters end after the challan block.
                if (lstEmp != null && objForm24Q.quarter == 4)
                {
                    lstHeaderLables = new List<String>();
                    lstHeaderLables.Add("Line Number");
                    lstHeaderLables.Add("Record Type");
                    lstHeaderLables.Add("Batch Number");
                    lstHeaderLables.Add("Challan-Detail Record Number");
                    lstHeaderLables.Add("Mode");
                    lstHeaderLables.Add("Filler7");
                    lstHeaderLables.Add("Employee PAN");
                    lstHeaderLables.Add("PAN Ref. No.");
                    lstHeaderLables.Add("Name of the employee");
                    lstHeaderLables.Add("Category of Employee");
                    lstHeaderLables.Add("Date from which employed with the current Employer");
                    lstHeaderLables.Add("Date to which employed with the current Employer");
                    lstHeaderLables.Add("Total amount of salary (refer note 4 on the physical Form 24Q)");
                    lstHeaderLables.Add("Filler 8");
                    lstHeaderLables.Add("Count of ' Salary Details  - Section 16 Detail ' Records  associated with this Deductee");
                    lstHeaderLables.Add("Gross Total of 'Total Deduction under section 16' under  associated Salary Details  - Section 16 Detail");
                    lstHeaderLables.Add("Income chargeable under the head Salaries (335-336)");
                    lstHeaderLables.Add("Income (including loss from house property) under any head other than income under the head 'salaries' offered for TDS [section 192 (2B)]");
                    lstHeaderLables.Add("Gross Total Income (351 + 352 + 354)");
                    lstHeaderLables.Add("Last Gross Total Income  ( Used for Verification)  (Not applicable)");
                    lstHeaderLables.Add("Count of ' Salary Details  - Chapter VI-A Detail ' Records  associated with Deductee - Chapter VIA Detail.");
                    lstHeaderLables.Add("Gross Total of 'Amount deductible under provisions of chapter VI-A' under  associated ' Salary Details  - Chapter VIA Detail '");
                    lstHeaderLables.Add("Total Taxable Income");
                    lstHeaderLables.Add("Income Tax on Total Income");
                    lstHeaderLables.Add("Surcharge");
                    lstHeaderLables.Add("Education Cess");
                    lstHeaderLables.Add("Income Tax Relief u/s 89 when salary etc is paid in arrear or advance");
                    lstHeaderLables.Add("Net Income Tax payable");
                    lstHeaderLables.Add("Total amount of tax deducted at source for the whole year");
                    lstHeaderLables.Add("Shortfall in tax deduction (+)/Excess tax deduction(-) [345-346)");
                    lstHeaderLables.Add("Aggregate amount of deductions admissible under section 80C 80CCC and 80CCD(1)");
                    lstHeaderLables.Add("Remarks2");
                    lstHeaderLables.Add("Remarks3");
                    lstHeaderLables.Add("Taxable Amount on which tax is deducted by the current employer");
                    lstHeaderLables.Add("Reported Taxable Amount on which tax is deducted by previous employer(S)");
                    lstHeaderLables.Add("Total Amount of tax deducted at source by the current employer for the whole year [aggregate of the amount in column 323 of Annexure I for all the four quarters in respect of each employee]");
                    lstHeaderLables.Add("Reported amount of Tax deducted at source by previous employer(s)/deductor(s) (income in respect of which included in computing tota");
                    lstHeaderLables.Add("Whether tax deducted at Higher rate due to non furnishing of PAN by deductee");
                    lstHeaderLables.Add("Aggregate rent payment exceeds rupees one lakh during previous year : Y/N");
                    lstHeaderLables.Add("count of PAN no of land loard");
                    lstHeaderLables.Add("PAN of landlord 1");
                    lstHeaderLables.Add("Name of landlord 1");
                    lstHeaderLables.Add("PAN of landlord 2");
                    lstHeaderLables.Add("Name of landlord 2");
                    lstHeaderLables.Add("PAN of landlord 3");
                    lstHeaderLables.Add("Name of landlord 3");
                    lstHeaderLables.Add("PAN of landlord 4");
                    lstHeaderLables.Add("Name of landlord 4");
                    lstHeaderLables.Add("Interest paid  to the lender under the head 'Income from house property'");
                    lstHeaderLables.Add("Count of PAN of the lender");
                    lstHeaderLables.Add("PAN of lender 1");
                    lstHeaderLables.Add("Name of lender 1");
                    lstHeaderLables.Add("PAN of lender 2");
                    lstHeaderLables.Add("Name of lender 2");
                    lstHeaderLables.Add("PAN of lender 3");
                    lstHeaderLables.Add("Name of lender 3");
                    lstHeaderLables.Add("PAN of lender 4");
                    lstHeaderLables.Add("Name of lender 4");
                    lstHeaderLables.Add("contributions approved superannuation fund");
                    lstHeaderLables.Add("Name of the superannuation fund");
                    lstHeaderLables.Add("Date from which the employee has contributed to the superannuation fund");
                    lstHeaderLables.Add("Date to which the employee has contributed to the superannuation fund");
                    lstHeaderLables.Add("The amount of contribution repaid on account of principal and interest from superannuation fund");
                    lstHeaderLables.Add("The average rate of deduction of tax during the preceding three years");
                    lstHeaderLables.Add("The amount of tax deducted on repayment of superannuation fund");
                    lstHeaderLables.Add("total 19 + 63 Gross total income including contribution repaid on account of principal and interest from superannuation fund");

                    lstHeaderLables.Add("Gross Salary as per provisions contained in sec.17(1) Greater than or equal to Zero. No value to be quoted for statements pertaining prior to FY 2018-19. Mandatory to mention value for statements pertaining to FY 2018-19 onwards");
                    lstHeaderLables.Add(" Value of perquisites [section 17(2)] (as per FormNo.12BA wherever applicable)");
                    lstHeaderLables.Add(" Profits in lieu of salary [section 17(3)] (as per FormNo.12BA wherever applicable)");

                    lstHeaderLables.Add("Travel concession or assistance [section 10(5)]");
                    lstHeaderLables.Add("Death-cum-retirement gratuity [section 10(10)]");
                    lstHeaderLables.Add(" Commuted value of pension [section 10(10A)]");
                    lstHeaderLables.Add("Cash equivalent of leave salary encashment [section 10(10AA)]");
                    lstHeaderLables.Add("House rent allowance [section 10(13A)]");
                    lstHeaderLables.Add(" Amount of any other exemption under section 10");
                    lstHeaderLables.Add("Total amount of exemption claimed under section 10");
                    lstHeaderLables.Add("Income under the head other sources offered for TDS [section 192 (2B)]");
                    lstHeaderLables.Add("Rebate under section 87A");
                    lstHeaderLables.Add("Whether opting for taxation u/s 115BAC?");
                    lstHeaderLables.Add("Other special allowances under section 10(14) ");
                    lstHeaderLables.Add("Amount reported as per section 192(2B), of other tax deducted at source or tax collected at source, other than (388)");
                    lstHeaderLables.Add("Filler 10  (Not applicable)");
                    lstHeaderLables.Add("Filler 11  (Not applicable)");
                    lstHeaderLables.Add("Filler 12  (Not applicable)");
                    lstHeaderLables.Add("Filler 13  (Not applicable)");
                    lstHeaderLables.Add("Filler 14  (Not applicable)");
                    lstHeaderLables.Add("Filler 15  (Not applicable)");
                    lstHeaderLables.Add("Record Hash  (Not applicable)");
                    if (delimter == ",")
                    {
                        foreach (String header in lstHeaderLables)
                        {
                            // From FromYear 2023 the regime label is replaced with the opt-out
                            // wording, matching the value that is inverted for those years further
                            // down.
                            if (header.ToLower() == "Whether opting for taxation u/s 115BAC?".ToLower() && objForm24Q.FromYear >= 2023)
                            {
                                sb.Append("Whether opting out from taxation u/s 115BAC(1A)");
                            }
                            else
                            {
                                sb.Append(header);
                            }
                            sb.Append(delimter);
                        }
                        sb.AppendLine("");
                    }
                    #region
                    foreach (DraroTro.BO.Tax.Form16 objEmp in lstEmp)
                    {
                        // The accumulators and landlord/lender lists are reset for each employee,
                        // so no amounts carry over from the previous SD record.
                        Int32 cntQry = 0;
                        Double Taxpaidlender = 0;
                        Double Taxpaidmp = 0;
                        Double Taxpaidall = 0;
                        Double LenderInt = 0;
                        Double LoanInt = 0;
                        Double ProfTax = 0;
                        Double TotalPF = 0;
                        List<String> LstPanNoMP = null;
                        List<String> LstPanNameMP = null;
                        List<String> LstPanNoLender = null;
                        List<String> LstPanNameLender = null;
                        Boolean isSeniorCitizen = otpm.IsSeniorCitizen(CommonFunctions.MonthYear(objEmp.FromDate), objEmp.objEmployee.do_birth);
                        Boolean isSuperSeniorCitizen = otpm.IsSuperSeniorCitizen(CommonFunctions.MonthYear(objEmp.FromDate), objEmp.objEmployee.do_birth);
                        // Maps the record's ForYear to that year's regime field: ForYear 2020
                        // reads Taxregime_2021, 2021 reads Taxregime_2122, and so on. A value of 0
                        // gives "N", any other value gives "Y". Years outside 2020–2026 leave it
                        // empty. Throughout the SD record, "Y" blanks or zeroes the old-regime
                        // items.
                        string TaxRegime = String.Empty;
                        if (objEmp.ForYear >= 2020)
                        {
                            if (objEmp.ForYear == 2020)
                            {
                                TaxRegime = objEmp.objEmployee.Taxregime_2021 == 0 ? "N" : "Y";
                            }
                            else if (objEmp.ForYear == 2021)
                            {
                                TaxRegime = objEmp.objEmployee.Taxregime_2122 == 0 ? "N" : "Y";
                            }
                            else if (objEmp.ForYear == 2022)
                            {
                                TaxRegime = objEmp.objEmployee.Taxregime_2223 == 0 ? "N" : "Y";
                            }
                            else if (objEmp.ForYear == 2023)
                            {
                                TaxRegime = objEmp.objEmployee.Taxregime_2324 == 0 ? "N" : "Y";
                            }
                            else if (objEmp.ForYear == 2024)
                            {
                                TaxRegime = objEmp.objEmployee.Taxregime_2425 == 0 ? "N" : "Y";
                            }
                            else if (objEmp.ForYear == 2025)
                            {
                                TaxRegime = objEmp.objEmployee.Taxregime_2526 == 0 ? "N" : "Y";
                            }
                            else if (objEmp.ForYear == 2026)
                            {
                                TaxRegime = objEmp.objEmployee.Taxregime_2627 == 0 ? "N" : "Y";
                            }
                        }

                        // Both counters advance once per employee before the SD record is written,
                        // so GD runs 1 to lstEmp.Count.
                        lineNo = lineNo + 1;
                        GD = GD + 1;

                        // Fetches the employee's "P"/"R" expense rows for 1 April FromYear to 31
                        // March ToYear. TotPanMP counts all returned rows, and a null list gives
                        // 0, because Convert.ToInt32 of a null int? returns 0.
                        List<DraroTro.BO.Tax.Expenses> LstLands = objExpensesDB.GetList(objEmp.objEmployee.emp_code, new DateTime(objForm24Q.FromYear, 04, 01), new DateTime(objForm24Q.ToYear, 03, 31), "P", "R");
                        Int32 TotPanMP = Convert.ToInt32(LstLands?.ToList().Count);
                        if (LstLands != null)
                        {
                            cntQry = 0;
                            LstPanNoMP = new List<String>();
                            LstPanNameMP = new List<String>();
                            // At most four rows are kept, because the loop breaks once cntQry
                            // passes 3. LstPanNoMP receives owner names and LstPanNameMP receives
                            // owner PANs. Taxpaidmp adds up only the kept rows.
                            foreach (DraroTro.BO.Tax.Expenses objMp in LstLands)
                            {
                                if (cntQry > 3)
                                {
                                    break;
                                }
                                if (objForm24Q.chkGenfileWithoutPan == false)
                                {
                                    LstPanNoMP.Add(objMp.HOwnerName);
                                    LstPanNameMP.Add(objMp.HOwnerPan);
                                    Taxpaidmp = Taxpaidmp + objMp.amt;
                                    cntQry++;
                                }
                                else
                                {
                                    // With the without-PAN option set, rows whose owner PAN is
                                    // blank are skipped and don't count toward the four kept.
                                    // HOwnerPan must be non-null for Trim.
                                    if (objMp.HOwnerPan.Trim() != string.Empty)
                                    {
                                        LstPanNoMP.Add(objMp.HOwnerName);
                                        LstPanNameMP.Add(objMp.HOwnerPan);
                                        Taxpaidmp = Taxpaidmp + objMp.amt;
                                        cntQry++;
                                    }
                                }
                            }
                        }
                        // Housing-loan lender rows ("H"/"L") follow the same four-row cap but have
                        // no PAN filter. LenderInt adds up the kept rows' amounts, and TotPanAll
                        // counts every returned row.
                        List<DraroTro.BO.Tax.Expenses> LsLptMp = objExpensesDB.GetList(objEmp.objEmployee.emp_code, new DateTime(objForm24Q.FromYear, 04, 01), new DateTime(objForm24Q.ToYear, 03, 31), "H", "L");
                        Int32 TotPanAll = Convert.ToInt32(LsLptMp?.ToList().Count);
                        if (LsLptMp != null)
                        {
                            cntQry = 0;
                            LstPanNoLender = new List<String>();
                            LstPanNameLender = new List<String>();
                            foreach (DraroTro.BO.Tax.Expenses objLpt in LsLptMp)
                            {
                                if (cntQry > 3)
                                {
                                    break;
                                }
                                LstPanNoLender.Add(objLpt.HOwnerName);
                                LstPanNameLender.Add(objLpt.HOwnerPan);
                                LenderInt = LenderInt + objLpt.amt;
                                cntQry++;
                            }
                        }
                        // Looks for the previous-job record of the same employee whose FromFy and
                        // ToFy equal the requested years. When none matches, FirstOrDefault gives
                        // null and the values stay 0.
                        DraroTro.BO.EmployeeInfo.PreviousJobSalary objPreJob = lstPrevJob?.Where(a => a.emp_code == objEmp.objEmployee.emp_code && a.FromFy == objForm24Q.FromYear && a.ToFy == objForm24Q.ToYear).FirstOrDefault();
                        if (objPreJob != null)
                        {
                            ProfTax = objPreJob.ProfTax;
                            TotalPF = objPreJob.TotalPF;
                        }

                        // These start as the previous-employer salary and TDS on the Form16
                        // record. They are added into gross salary, income chargeable and TDS
                        // deducted, and also written in their own columns.
                        Double totalPrevSal = objEmp.PrevSal;
                        Double totalPrevTDS = objEmp.PrevTds;

                        if (UsePrevJobSal == 1)
                        {
                            totalPrevSal = 0;
                            totalPrevTDS = 0;
                        }
                        // Matches the superannuation record by employee code and by the year
                        // fields converted to int. Its amount, included-TDS flag value and TDS
                        // deducted drive the superannuation columns and the TdsByFund term below.
                        BOSuperAnnuation objFund = lstSup?.Where(a => a.emp_code == objEmp.objEmployee.emp_code && Convert.ToInt32(a.FromYear) == objForm24Q.FromYear && Convert.ToInt32(a.ToYear) == objForm24Q.ToYear).FirstOrDefault();
                        if (objFund != null)
                        {
                            LoanInt = objFund.Amt;
                            Taxpaidlender = objFund.IncludeTds;
                            Taxpaidall = objFund.TdsDeduct;
                        }

                        sb.Append(lineNo);
                        sb.Append(delimter);
                        sb.Append("SD");
                        sb.Append(delimter);
                        sb.Append("1");
                        sb.Append(delimter);
                        sb.Append(GD);
                        sb.Append(delimter);
                        // Each SD record has mode "A". The employee reference column is filled
                        // only for quarter 4 with the employee-code option on.
                        sb.Append("A");
                        sb.Append(delimter);
                        if (objForm24Q.chkShowEmpCode && objForm24Q.quarter == 4)
                        {
                            sb.Append(objEmp.objEmployee.emp_t_code);
                            sb.Append(delimter);
                        }
                        else
                        {
                            sb.Append(delimter);
                        }
                        // The PAN is trimmed and then cut to at most 10 characters. An empty PAN
                        // writes PANNOTAVBL, adds a warning, and later sets the higher-rate column
                        // to "Y".
                        if (!string.IsNullOrEmpty(objEmp.objEmployee.Pan_no_new))
                        {
                            sb.Append(objEmp.objEmployee.Pan_no_new.Trim().Substring(0, objEmp.objEmployee.Pan_no_new.Trim().Length <= 10 ? objEmp.objEmployee.Pan_no_new.Trim().Length : 10));
                            sb.Append(delimter);
                        }
                        else
                        {
                            sb.Append("PANNOTAVBL");
                            sb.Append(delimter);
                            if (sb2.Length > 0)
                            {
                                sb2.Append(Environment.NewLine);
                            }
                            sb2.Append("PAN # NOT AVAILABLE : Emp Code :" + objEmp.objEmployee.emp_t_code + ", Name :" + objEmp.objEmployee.emp_name);
                        }
                        sb.Append("");//Should be blank
                        sb.Append(delimter);
                        // The name is trimmed and capped at 75 characters. emp_name must be
                        // non-null.
                        sb.Append(objEmp.objEmployee.emp_name.Trim().Substring(0, objEmp.objEmployee.emp_name.Trim().Length <= 75 ? objEmp.objEmployee.emp_name.Trim().Length : 75));
                        sb.Append(delimter);

                        #region DeduceeCode

                        // The cutoff is one month after the start of March of ToYear, so 1 April
                        // 2020 for ToYear 2020. Born 10 Feb 1940 gives an 80th birthday before the
                        // cutoff, hence "O". Born 20 Apr 1940 misses that test but passes the
                        // 60-year test, hence "S". do_birth must have a value, or .Value throws.
                        DateTime ageondate = CommonFunctions.GetStartDateOfMonth(Convert.ToInt32(string.Format("{0}03", objForm24Q.ToYear)));
                        if (objEmp.objEmployee.do_birth.Value.AddYears(80) < ageondate.AddMonths(1))
                        {
                            sb.Append("O");
                            sb.Append(delimter);
                        }
                        else if (objEmp.objEmployee.do_birth.Value.AddYears((objForm24Q.FromYear >= 2011 ? 60 : 65)) < ageondate.AddMonths(1))
                        {
                            sb.Append("S");
                            sb.Append(delimter);
                        }
                        else if (objEmp.objEmployee.sex == "F")
                        {
                            sb.Append("W");
                            sb.Append(delimter);
                        }
                        else
                        {
                            sb.Append("G");
                            sb.Append(delimter);
                        }
                        #endregion DeduceeCode

                        // Anyone who joined on or before the start of April of FromYear is written
                        // as 01 April of FromYear. A later joiner gets the actual date, so a join
                        // on 15 Aug 2019 gives 15082019. do_join must have a value.
                        if (objEmp.objEmployee.do_join.Value <= CommonFunctions.GetStartDateOfMonth(Convert.ToInt32(string.Format("{0}04", objForm24Q.FromYear))))
                        {
                            sb.Append(string.Format("0104{0}", objForm24Q.FromYear));
                            sb.Append(delimter);
                        }
                        else
                        {
                            sb.Append(string.Format("{0:00}", objEmp.objEmployee.do_join.Value.Day) + string.Format("{0:00}", objEmp.objEmployee.do_join.Value.Month) + string.Format("{0:00}", objEmp.objEmployee.do_join.Value.Year));
                            sb.Append(delimter);
                        }

                        DateTime Todt = CommonFunctions.GetLastDateOfMonth(3, objForm24Q.ToYear);

                        // The setting is read directly. A missing row or null value converts to 0,
                        // which selects the left date. A value of 1 selects the resignation date.
                        Int32 v16 = Convert.ToInt32(lstApp?.FirstOrDefault(a => a.SetupType == "Form16Date")?.SetupValue);

                        if (v16 == 1)
                        {

                            // An earlier resignation date replaces the end of March. A null date
                            // compares as false under lifted comparison, so Todt stays 31 March of
                            // ToYear.
                            if (objEmp.objEmployee.do_resign < Todt)
                            {
                                Todt = Convert.ToDateTime(objEmp.objEmployee.do_resign);
                            }
                        }
                        else
                        {
                            if (objEmp.objEmployee.do_left < Todt)
                            {
                                Todt = Convert.ToDateTime(objEmp.objEmployee.do_left);
                            }
                        }
                        sb.Append(string.Format("{0:00}", Todt.Day) + string.Format("{0:00}", Todt.Month) + string.Format("{0:00}", Todt.Year));
                        sb.Append(delimter);
                        // The total salary column includes the previous employer's salary, which
                        // is 0 when UsePrevJobSal is 1.
                        Double GrossSal = objEmp.gross_sal + totalPrevSal;
                        sb.Append(string.Format("{0:0.00}", GrossSal));
                        sb.Append(delimter);
                        sb.Append("");
                        sb.Append(delimter);
                        // Counts the positive amounts among standard deduction, Ea and Pt. This
                        // must stay in step with the S16 rows written after the SD line, which use
                        // the same three > 0 tests.
                        Int32 Totqr16 = 0;
                        if (objEmp.std_ded > 0)
                        {
                            Totqr16 = Totqr16 + 1;
                        }
                        if (objEmp.Ea > 0)
                        {
                            Totqr16 = Totqr16 + 1;
                        }
                        if (objEmp.Pt > 0)
                        {
                            Totqr16 = Totqr16 + 1;
                        }
                        sb.Append(Totqr16);
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", objEmp.bal2));
                        sb.Append(delimter);
                        double bal3 = 0;
                        // Income chargeable is bal1 plus previous salary minus bal2. For example
                        // 600000 + 100000 − 50000 gives 650000.00.
                        bal3 = objEmp.bal1 + totalPrevSal - objEmp.bal2;
                        sb.Append(string.Format("{0:0.00}", bal3));
                        sb.Append(delimter);
                        // The house property loss is written with its sign reversed, so a stored
                        // loss of 200000 appears as −200000.00. Under regime "Y" it is 0.00.
                        sb.Append(string.Format("{0:0.00}", TaxRegime == "Y" ? 0 : -objEmp.Loss));
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", objEmp.bal4));
                        sb.Append(delimter);

                        // bal4, the gross total income, is kept in newCast. It caps the 80C
                        // figures and is added to the superannuation repayment below. The next
                        // delimiter leaves the last-GTI verification column empty.
                        double newCast = objEmp.bal4;
                        sb.Append(delimter);

                        // Each test here, using >= 0 so zero amounts count, matches one C6A row
                        // written later. Amounts 11–17 share one OTHERS row. Any change to the C6A
                        // rows must keep this count equal to the rows actually written.
                        Totqr16 = 0;
                        if (objEmp.DedVI_Addamt1 >= 0)
                        {
                            Totqr16 = Totqr16 + 1;
                        }
                        if (objEmp.DedVI_Addamt2 >= 0)
                        {
                            Totqr16 = Totqr16 + 1;
                        }
                        if (objEmp.DedVI_Addamt3 >= 0)
                        {
                            Totqr16 = Totqr16 + 1;
                        }
                        if (objEmp.DedVI_Addamt4 >= 0)
                        {
                            Totqr16 = Totqr16 + 1;
                        }
                        if (objEmp.DedVI_Addamt5 >= 0)
                        {
                            Totqr16 = Totqr16 + 1;
                        }
                        if (objEmp.DedVI_Addamt6 >= 0)
                        {
                            Totqr16 = Totqr16 + 1;
                        }
                        if (objEmp.DedVI_Addamt7 >= 0)
                        {
                            Totqr16 = Totqr16 + 1;
                        }
                        if (objEmp.Dedvi_AddAmt8 >= 0)
                        {
                            Totqr16 = Totqr16 + 1;
                        }
                        if (objEmp.dedvi_addamt9 >= 0)
                        {
                            Totqr16 = Totqr16 + 1;
                        }
                        if (objEmp.dedvi_addamt10 >= 0)
                        {
                            Totqr16 = Totqr16 + 1;
                        }
                        if (objEmp.dedvi_addamt11 + objEmp.dedvi_addamt12 + objEmp.dedvi_addamt13 + objEmp.dedvi_addamt14 + objEmp.dedvi_addamt15 + objEmp.dedvi_addamt16 + objEmp.dedvi_addamt17 >= 0)
                        {
                            Totqr16 = Totqr16 + 1;
                        }
                        // Under regime "Y" the count is forced to 1, matching the single 80CCD(2)
                        // row, which is written whenever DedVI_Addamt5 is zero or more.
                        if (TaxRegime == "Y")
                        {
                            Totqr16 = 1;
                        }
                        sb.Append(Totqr16);
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", objEmp.bal5));
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", objEmp.TotalIncome));
                        sb.Append(delimter);

                        // The fund's TDS is added to TDS deducted only when the included-TDS value
                        // is 0. Otherwise it is treated as already counted.
                        Double TdsByFund = Taxpaidlender == 0 ? Taxpaidall : 0;
                        if (UsePrevJobSal == 1)
                        {
                            // With UsePrevJobSal on, net tax is tax + surcharge + cess − (D88 +
                            // sec89). For example 60000 + 0 + 2400 − (0 + 1000) gives 61400.
                            Double NetTaxPayable = objEmp.Tax + objEmp.SurCharge + objEmp.Cess - (objEmp.D88 + objEmp.sec89);
                            Double TotalTdsDeducted = objEmp.tds + totalPrevTDS + TdsByFund + (objEmp.TdsReported + objEmp.TaxCollectedAtSourceTCS);
                            sb.Append(string.Format("{0:0.00}", objEmp.Tax));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.SurCharge));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.Cess));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.sec89));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", NetTaxPayable));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", TotalTdsDeducted));
                            sb.Append(delimter);
                            // The shortfall is net tax minus total TDS, so a positive figure means
                            // tax is still due and a negative one means excess deduction. For
                            // example 61400 − 62000 gives −600.00.
                            sb.Append(string.Format("{0:0.00}", NetTaxPayable - TotalTdsDeducted));
                            sb.Append(delimter);
                        }
                        else
                        {
                            // Without that setting, the WithPrev tax, surcharge and cess are used,
                            // and D88 and sec89 are subtracted the same way.
                            Double NetTaxPayable = objEmp.TaxWithPrev - objEmp.D88 + objEmp.SurchargeWithPrev + objEmp.CessWithPrev - objEmp.sec89;
                            Double TotalTdsDeducted = objEmp.tds + totalPrevTDS + TdsByFund + (objEmp.TdsReported + objEmp.TaxCollectedAtSourceTCS);
                            sb.Append(string.Format("{0:0.00}", objEmp.TaxWithPrev));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.SurchargeWithPrev));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.CessWithPrev));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.sec89));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", NetTaxPayable));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", TotalTdsDeducted));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", NetTaxPayable - TotalTdsDeducted));
                            sb.Append(delimter);
                        }

                        // The 80C, 80CCC and 80CCD(1) aggregate is capped at gross total income.
                        // For example, with bal4 120000 and amounts of 100000, 30000 and 20000,
                        // 120000.00 is written instead of 150000.
                        if (newCast < objEmp.DedVI_Addamt1 + objEmp.DedVI_Addamt2 + objEmp.DedVI_Addamt3)
                        {
                            sb.Append(string.Format("{0:0.00}", newCast));
                            sb.Append(delimter);
                        }
                        else
                        {
                            sb.Append(string.Format("{0:0.00}", objEmp.DedVI_Addamt1 + objEmp.DedVI_Addamt2 + objEmp.DedVI_Addamt3));
                            sb.Append(delimter);
                        }
                        // Two empty remark columns come first. Then current salary, previous
                        // salary, current TDS and previous TDS are written separately, splitting
                        // the combined figures above.
                        sb.Append(delimter);
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", objEmp.gross_sal));
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", totalPrevSal));
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", objEmp.tds));
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", totalPrevTDS));
                        sb.Append(delimter);
                        // The higher-rate flag is "Y" when the stored PAN is empty or is the
                        // placeholder text itself.
                        String empPan = (objEmp.objEmployee.Pan_no_new ?? string.Empty).Trim();
                        sb.Append(empPan == string.Empty || empPan == "PANNOTAVBL" ? "Y" : "N");
                        sb.Append(delimter);

                        // The 100000 threshold matches the rent-above-one-lakh column. Landlord
                        // details are written only above it, when rows exist and the without-PAN
                        // option is off. Otherwise "N", "0" and eight empty PAN/name columns keep
                        // the widths equal.
                        if (Taxpaidmp > 100000)
                        {
                            if (TotPanMP == 0 || objForm24Q.chkGenfileWithoutPan)
                            {
                                sb.Append("N");
                                sb.Append(delimter);
                                sb.Append("0");
                                sb.Append(delimter);
                                sb.Append(delimter);
                                sb.Append(delimter);
                                sb.Append(delimter);
                                sb.Append(delimter);
                                sb.Append(delimter);
                                sb.Append(delimter);
                                sb.Append(delimter);
                                sb.Append(delimter);
                            }
                            else
                            {
                                // TotPanMP is the full row count, while at most four pairs follow.
                                // Each pair writes the PAN list entry before the name list entry,
                                // and missing slots are empty.
                                sb.Append("Y");
                                sb.Append(delimter);
                                sb.Append(TotPanMP);
                                sb.Append(delimter);
                                sb.Append(LstPanNameMP.Count > 0 ? LstPanNameMP[0] : "");
                                sb.Append(delimter);
                                sb.Append(LstPanNoMP.Count > 0 ? LstPanNoMP[0] : "");
                                sb.Append(delimter);
                                sb.Append(LstPanNameMP.Count > 1 ? LstPanNameMP[1] : "");
                                sb.Append(delimter);
                                sb.Append(LstPanNoMP.Count > 1 ? LstPanNoMP[1] : "");
                                sb.Append(delimter);
                                sb.Append(LstPanNameMP.Count > 2 ? LstPanNameMP[2] : "");
                                sb.Append(delimter);
                                sb.Append(LstPanNoMP.Count > 2 ? LstPanNoMP[2] : "");
                                sb.Append(delimter);
                                sb.Append(LstPanNameMP.Count > 3 ? LstPanNameMP[3] : "");
                                sb.Append(delimter);
                                sb.Append(LstPanNoMP.Count > 3 ? LstPanNoMP[3] : "");
                                sb.Append(delimter);
                            }
                        }
                        else
                        {
                            sb.Append("N");
                            sb.Append(delimter);
                            sb.Append("0");
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                        }

                        // Lender details appear only when the kept rows' amounts add up to more
                        // than zero, using the same layout as the landlords. Otherwise "N", "0"
                        // and eight empty columns are written.
                        if (LenderInt > 0)
                        {
                            sb.Append("Y");
                            sb.Append(delimter);
                            sb.Append(TotPanAll);
                            sb.Append(delimter);
                            sb.Append(LstPanNameLender.Count > 0 ? LstPanNameLender[0] : "");
                            sb.Append(delimter);
                            sb.Append(LstPanNoLender.Count > 0 ? LstPanNoLender[0] : "");
                            sb.Append(delimter);
                            sb.Append(LstPanNameLender.Count > 1 ? LstPanNameLender[1] : "");
                            sb.Append(delimter);
                            sb.Append(LstPanNoLender.Count > 1 ? LstPanNoLender[1] : "");
                            sb.Append(delimter);
                            sb.Append(LstPanNameLender.Count > 2 ? LstPanNameLender[2] : "");
                            sb.Append(delimter);
                            sb.Append(LstPanNoLender.Count > 2 ? LstPanNoLender[2] : "");
                            sb.Append(delimter);
                            sb.Append(LstPanNameLender.Count > 3 ? LstPanNameLender[3] : "");
                            sb.Append(delimter);
                            sb.Append(LstPanNoLender.Count > 3 ? LstPanNoLender[3] : "");
                            sb.Append(delimter);
                        }
                        else
                        {
                            sb.Append("N");
                            sb.Append(delimter);
                            sb.Append("0");
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                        }

                        // Superannuation details appear only when the fund amount is positive.
                        // Otherwise "N" and seven empty columns keep the same width.
                        if (LoanInt > 0)
                        {
                            sb.Append("Y");
                            sb.Append(delimter);
                            sb.Append(objFund?.FundName);
                            sb.Append(delimter);
                            // Convert.ToDateTime of a null fund date returns DateTime.MinValue.
                            // The dates are written in ddMMyyyy form.
                            sb.Append(Convert.ToDateTime(objFund?.StartDate).ToString("ddMMyyyy"));
                            sb.Append(delimter);
                            sb.Append(Convert.ToDateTime(objFund?.EndDate).ToString("ddMMyyyy"));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", LoanInt));
                            sb.Append(delimter);
                            // Val reads the leading numeric part of the rate text, and the result
                            // is written with four decimals, so "8.5" gives 8.5000.
                            sb.Append(string.Format("{0:0.0000}", Microsoft.VisualBasic.Conversion.Val(objFund?.AvgRate)));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", Taxpaidall));
                            sb.Append(delimter);
                            // The last superannuation column adds the repaid contribution to gross
                            // total income, so 500000 + 20000 gives 520000.00.
                            sb.Append(string.Format("{0:0.00}", newCast + LoanInt));
                            sb.Append(delimter);
                        }
                        else
                        {
                            sb.Append("N");
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                            sb.Append(delimter);
                        }

                        // Section 17 salary, perquisites and profits in lieu of salary are written
                        // first. Exemptions follow, with LTA and HRA left empty under regime "Y".
                        sb.Append(string.Format("{0:0.00}", objEmp.GrossEarning));
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", objEmp.Perks));
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", objEmp.ProfitInLieu));
                        sb.Append(delimter);
                        sb.Append(TaxRegime == "Y" ? "" : string.Format("{0:0.00}", objEmp.LTA_Exem));
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", objEmp.Gratuity_Exem));
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", objEmp.Pension_Exem));
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", objEmp.LeaveEnch_Exem));
                        sb.Append(delimter);
                        sb.Append(TaxRegime == "Y" ? "" : string.Format("{0:0.00}", objEmp.HRA_Exem));
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", objEmp.sec10_OtherExem));
                        sb.Append(delimter);
                        // Total exemption adds every exemption and drops LTA and HRA under regime
                        // "Y". For example gratuity 10000 + leave 5000 + HRA 20000 gives 35000.00,
                        // or 15000.00 under "Y".
                        sb.Append(string.Format("{0:0.00}", (TaxRegime == "Y" ? 0 : objEmp.LTA_Exem + objEmp.HRA_Exem) + objEmp.Gratuity_Exem + objEmp.Pension_Exem + objEmp.LeaveEnch_Exem + objEmp.sec10_OtherExem));
                        sb.Append(delimter);
                        sb.Append(string.Format("{0:0.00}", objEmp.IncomeReported));
                        sb.Append(delimter);
                        // D88 fills the rebate column and is also subtracted when net tax payable
                        // is computed above.
                        sb.Append(string.Format("{0:0.00}", objEmp.D88));
                        sb.Append(delimter);
                        // When TaxRegime is empty, nothing is appended here, not even a delimiter.
                        // For ForYear 2022 or earlier the flag is written as is. From 2023 it is
                        // inverted, so "Y" is written as "N", matching the opt-out label.
                        if (!string.IsNullOrEmpty(TaxRegime))
                        {
                            if (objEmp.ForYear <= 2022)
                            {
                                sb.Append(TaxRegime);
                                sb.Append(delimter);
                            }
                            else
                            {
                                sb.Append(TaxRegime == "Y" ? "N" : "Y");
                                sb.Append(delimter);
                            }
                        }
                        // From FromYear 2023 the section 10(14) allowance column is 0.00. Earlier
                        // years leave it empty.
                        if (objForm24Q.FromYear >= 2023)
                        {
                            sb.Append(string.Format("{0:0.00}", 0));
                            sb.Append(delimter);
                        }
                        else
                        {
                            sb.Append("");
                            sb.Append(delimter);
                        }
                        // The 192(2B) column adds reported TDS and TCS, the same pair included in
                        // total TDS deducted.
                        sb.Append(string.Format("{0:0.00}", objEmp.TdsReported + objEmp.TaxCollectedAtSourceTCS));
                        sb.Append(delimter);
                        // Six empty filler columns close the SD record. Its line stays open until
                        // the first S16 or C6A row, or the employee separator, adds a break.
                        sb.Append("");
                        sb.Append(delimter);
                        sb.Append("");
                        sb.Append(delimter);
                        sb.Append("");
                        sb.Append(delimter);
                        sb.Append("");
                        sb.Append(delimter);
                        sb.Append("");
                        sb.Append(delimter);
                        sb.Append("");
                        sb.Append(delimter);

                        // Each S16 and C6A row begins with a line break instead of ending with
                        // one, so it follows the open SD line. The row numbers restart at 1 for
                        // every employee.
                        Totqr16 = 0;
                        if (objEmp.std_ded > 0)
                        {
                            sb.AppendLine("");
                            lineNo = lineNo + 1;
                            Totqr16 = Totqr16 + 1;

                            sb.Append(lineNo);
                            sb.Append(delimter);
                            sb.Append("S16");
                            sb.Append(delimter);
                            sb.Append("1");
                            sb.Append(delimter);
                            sb.Append(GD);
                            sb.Append(delimter);
                            sb.Append(Totqr16);
                            sb.Append(delimter);
                            // The standard deduction row shows the amount even under regime "Y",
                            // unlike the 16(ii) and 16(iii) rows, which are written with an empty
                            // amount in that case.
                            sb.Append("16(ia)");
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.std_ded));
                            sb.Append(delimter);
                        }
                        if (objEmp.Ea > 0)
                        {
                            sb.AppendLine("");
                            lineNo = lineNo + 1;
                            Totqr16 = Totqr16 + 1;

                            sb.Append(lineNo);
                            sb.Append(delimter);
                            sb.Append("S16");
                            sb.Append(delimter);
                            sb.Append("1");
                            sb.Append(delimter);
                            sb.Append(GD);
                            sb.Append(delimter);
                            sb.Append(Totqr16);
                            sb.Append(delimter);
                            sb.Append("16(ii)");
                            sb.Append(delimter);
                            sb.Append(TaxRegime == "Y" ? "" : string.Format("{0:0.00}", objEmp.Ea));
                            sb.Append(delimter);
                        }
                        if (objEmp.Pt > 0)
                        {
                            sb.AppendLine("");
                            lineNo = lineNo + 1;
                            Totqr16 = Totqr16 + 1;

                            sb.Append(lineNo);
                            sb.Append(delimter);
                            sb.Append("S16");
                            sb.Append(delimter);
                            sb.Append("1");
                            sb.Append(delimter);
                            sb.Append(GD);
                            sb.Append(delimter);
                            sb.Append(Totqr16);
                            sb.Append(delimter);
                            sb.Append("16(iii)");
                            sb.Append(delimter);
                            sb.Append(TaxRegime == "Y" ? "" : string.Format("{0:0.00}", objEmp.Pt));
                            sb.Append(delimter);
                        }

                        // Chapter VI-A numbering restarts at 1 per employee. Apart from 80CCD(2),
                        // these rows are written only when the regime is not "Y".
                        Totqr16 = 0;
                        // The 80CCG row uses amount 10 and, like most rows below, is written for
                        // zero amounts as well when the regime is not "Y".
                        if (objEmp.dedvi_addamt10 >= 0 && TaxRegime != "Y")
                        {
                            sb.AppendLine("");
                            lineNo = lineNo + 1;
                            Totqr16 = Totqr16 + 1;

                            sb.Append(lineNo);
                            sb.Append(delimter);
                            sb.Append("C6A");
                            sb.Append(delimter);
                            sb.Append("1");
                            sb.Append(delimter);
                            sb.Append(GD);
                            sb.Append(delimter);
                            sb.Append(Totqr16);
                            sb.Append(delimter);
                            sb.Append("80CCG");
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.dedvi_addamt10));
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);

                        }

                        // Amounts 11 to 17 are added into one OTHERS figure instead of getting
                        // separate rows.
                        Double TotalVI = objEmp.dedvi_addamt11 + objEmp.dedvi_addamt12 + objEmp.dedvi_addamt13 + objEmp.dedvi_addamt14 + objEmp.dedvi_addamt15 + objEmp.dedvi_addamt16 + objEmp.dedvi_addamt17;
                        Double tempsave = 0;
                        // tempsave is the same capped 80C aggregate as the SD column, either bal4
                        // or the three-amount sum, whichever is smaller. It is used only in the
                        // consistency check below.
                        if (objEmp.bal4 < objEmp.DedVI_Addamt1 + objEmp.DedVI_Addamt2 + objEmp.DedVI_Addamt3)
                        {
                            tempsave = objEmp.bal4;
                        }
                        else
                        {
                            tempsave = objEmp.DedVI_Addamt1 + objEmp.DedVI_Addamt2 + objEmp.DedVI_Addamt3;
                        }
                        // An 80TTB amount is moved into OTHERS and zeroed on the Form16 object.
                        // The 80TTA row then shows 0.00, and the check below counts the amount
                        // once. For example, 80TTB 40000 with OTHERS 10000 gives OTHERS 50000.
                        if (objEmp.dedvi_aname9 == "Ded.U/S 80TTB" && objEmp.dedvi_addamt9 >= 0)
                        {
                            TotalVI = TotalVI + objEmp.dedvi_addamt9;
                            objEmp.dedvi_addamt9 = 0;

                        }

                        // The Chapter VI-A total bal5 is compared with the sum of the parts. A
                        // mismatch only logs a warning, for example bal5 160000 against parts
                        // totalling 150000, and the rows are still written.
                        if (objEmp.bal5 != TotalVI + tempsave + objEmp.DedVI_Addamt4 + objEmp.DedVI_Addamt5 + objEmp.DedVI_Addamt6 + objEmp.DedVI_Addamt7 + objEmp.Dedvi_AddAmt8 + objEmp.dedvi_addamt9 + objEmp.dedvi_addamt10)
                        {
                            if (sb2.Length > 0)
                            {
                                sb2.Append(Environment.NewLine);
                            }
                            sb2.Append("Deduction under VI A not Matching : Emp Code :" + objEmp.objEmployee.emp_t_code + ", Name :" + objEmp.objEmployee.emp_name);
                        }
                        // The 80GGC gross amount is added after the check, so it appears in the
                        // OTHERS row without taking part in the comparison.
                        if (objEmp.Dedvi_Aname8 == "Ded.U/S 80GGC" && objEmp.Dedvi_Agramt8 > 0)
                        {
                            TotalVI = TotalVI + objEmp.Dedvi_Agramt8;
                        }

                        // The OTHERS row writes TotalVI in all three amount columns and is skipped
                        // under regime "Y".
                        if (TotalVI >= 0 && TaxRegime != "Y")
                        {
                            sb.AppendLine("");
                            lineNo = lineNo + 1;
                            Totqr16 = Totqr16 + 1;

                            sb.Append(lineNo);
                            sb.Append(delimter);
                            sb.Append("C6A");
                            sb.Append(delimter);
                            sb.Append("1");
                            sb.Append(delimter);
                            sb.Append(GD);
                            sb.Append(delimter);
                            sb.Append(Totqr16);
                            sb.Append(delimter);
                            sb.Append("OTHERS");
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", TotalVI));

                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", TotalVI));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", TotalVI));
                            sb.Append(delimter);
                        }

                        if (objEmp.DedVI_Addamt1 >= 0 && TaxRegime != "Y")
                        {
                            sb.AppendLine("");
                            lineNo = lineNo + 1;
                            Totqr16 = Totqr16 + 1;

                            sb.Append(lineNo);
                            sb.Append(delimter);
                            sb.Append("C6A");
                            sb.Append(delimter);
                            sb.Append("1");
                            sb.Append(delimter);
                            sb.Append(GD);
                            sb.Append(delimter);
                            sb.Append(Totqr16);
                            sb.Append(delimter);
                            sb.Append("80C");
                            sb.Append(delimter);
                            // The 80C row is capped at gross total income, so with bal4 120000 and
                            // 80C 150000 both amount columns show 120000.00.
                            Boolean istrue1 = newCast < objEmp.DedVI_Addamt1 ? true : false;
                            sb.Append(string.Format("{0:0.00}", istrue1 ? newCast : objEmp.DedVI_Addamt1));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", istrue1 ? newCast : objEmp.DedVI_Addamt1));
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                        }
                        if (objEmp.DedVI_Addamt2 >= 0 && TaxRegime != "Y")
                        {
                            sb.AppendLine("");
                            lineNo = lineNo + 1;
                            Totqr16 = Totqr16 + 1;

                            sb.Append(lineNo);
                            sb.Append(delimter);
                            sb.Append("C6A");
                            sb.Append(delimter);
                            sb.Append("1");
                            sb.Append(delimter);
                            sb.Append(GD);
                            sb.Append(delimter);
                            sb.Append(Totqr16);
                            sb.Append(delimter);
                            sb.Append("80CCC");
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.DedVI_Addamt2));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.DedVI_Addamt2));
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                        }
                        if (objEmp.DedVI_Addamt3 >= 0 && TaxRegime != "Y")
                        {
                            sb.AppendLine("");
                            lineNo = lineNo + 1;
                            Totqr16 = Totqr16 + 1;

                            sb.Append(lineNo);
                            sb.Append(delimter);
                            sb.Append("C6A");
                            sb.Append(delimter);
                            sb.Append("1");
                            sb.Append(delimter);
                            sb.Append(GD);
                            sb.Append(delimter);
                            sb.Append(Totqr16);
                            sb.Append(delimter);
                            sb.Append("80CCD(1)");
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.DedVI_Addamt3));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.DedVI_Addamt3));
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                        }

                        if (objEmp.DedVI_Addamt4 >= 0 && TaxRegime != "Y")
                        {
                            sb.AppendLine("");
                            lineNo = lineNo + 1;
                            Totqr16 = Totqr16 + 1;

                            sb.Append(lineNo);
                            sb.Append(delimter);
                            sb.Append("C6A");
                            sb.Append(delimter);
                            sb.Append("1");
                            sb.Append(delimter);
                            sb.Append(GD);
                            sb.Append(delimter);
                            sb.Append(Totqr16);
                            sb.Append(delimter);
                            sb.Append("80CCD(1B)");
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.DedVI_Addamt4));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.DedVI_Addamt4));
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                        }
                        // 80CCD(2) is the only Chapter VI-A row not suppressed by regime "Y". It
                        // is written whenever its amount is zero or more.
                        if (objEmp.DedVI_Addamt5 >= 0)
                        {
                            sb.AppendLine("");
                            lineNo = lineNo + 1;
                            Totqr16 = Totqr16 + 1;

                            sb.Append(lineNo);
                            sb.Append(delimter);
                            sb.Append("C6A");
                            sb.Append(delimter);
                            sb.Append("1");
                            sb.Append(delimter);
                            sb.Append(GD);
                            sb.Append(delimter);
                            sb.Append(Totqr16);
                            sb.Append(delimter);
                            sb.Append("80CCD(2)");
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.DedVI_Addamt5));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.DedVI_Addamt5));
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                        }

                        if (objEmp.DedVI_Addamt6 >= 0 && TaxRegime != "Y")
                        {
                            sb.AppendLine("");
                            lineNo = lineNo + 1;
                            Totqr16 = Totqr16 + 1;

                            sb.Append(lineNo);
                            sb.Append(delimter);
                            sb.Append("C6A");
                            sb.Append(delimter);
                            sb.Append("1");
                            sb.Append(delimter);
                            sb.Append(GD);
                            sb.Append(delimter);
                            sb.Append(Totqr16);
                            sb.Append(delimter);
                            sb.Append("80D");
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.DedVI_Addamt6));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.DedVI_Addamt6));
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                        }
                        if (objEmp.DedVI_Addamt7 >= 0 && TaxRegime != "Y")
                        {
                            sb.AppendLine("");
                            lineNo = lineNo + 1;
                            Totqr16 = Totqr16 + 1;

                            sb.Append(lineNo);
                            sb.Append(delimter);
                            sb.Append("C6A");
                            sb.Append(delimter);
                            sb.Append("1");
                            sb.Append(delimter);
                            sb.Append(GD);
                            sb.Append(delimter);
                            sb.Append(Totqr16);
                            sb.Append(delimter);
                            sb.Append("80E");
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.DedVI_Addamt7));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.DedVI_Addamt7));
                            sb.Append(delimter);
                            sb.Append("");
                            sb.Append(delimter);
                        }

                        if (objEmp.Dedvi_AddAmt8 >= 0 && TaxRegime != "Y")
                        {
                            sb.AppendLine("");
                            lineNo = lineNo + 1;
                            Totqr16 = Totqr16 + 1;

                            sb.Append(lineNo);
                            sb.Append(delimter);
                            sb.Append("C6A");
                            sb.Append(delimter);
                            sb.Append("1");
                            sb.Append(delimter);
                            sb.Append(GD);
                            sb.Append(delimter);
                            sb.Append(Totqr16);
                            sb.Append(delimter);
                            // The 80G amounts are filled only when slot 8's name is exactly
                            // "Ded.U/S 80G". Any other name in that slot writes 0.00 in all three
                            // columns.
                            sb.Append("80G");
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.Dedvi_Aname8 == "Ded.U/S 80G" ? objEmp.Dedvi_AddAmt8 : 0));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.Dedvi_Aname8 == "Ded.U/S 80G" ? objEmp.Dedvi_AddAmt8 : 0));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.Dedvi_Aname8 == "Ded.U/S 80G" ? objEmp.Dedvi_AddAmt8 : 0));
                            sb.Append(delimter);
                        }
                        if (objEmp.dedvi_addamt9 >= 0 && TaxRegime != "Y")
                        {
                            sb.AppendLine("");
                            lineNo = lineNo + 1;
                            Totqr16 = Totqr16 + 1;

                            sb.Append(lineNo);
                            sb.Append(delimter);
                            sb.Append("C6A");
                            sb.Append(delimter);
                            sb.Append("1");
                            sb.Append(delimter);
                            sb.Append(GD);
                            sb.Append(delimter);
                            sb.Append(Totqr16);
                            sb.Append(delimter);
                            sb.Append("80TTA");
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.dedvi_addamt9));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.dedvi_addamt9));
                            sb.Append(delimter);
                            sb.Append(string.Format("{0:0.00}", objEmp.dedvi_addamt9));
                            sb.Append(delimter);
                        }
                        // Employees are separated by a line break, so the final row of the last
                        // employee ends the file without a trailing newline.
                        if (GD < lstEmp.Count)
                        {
                            sb.AppendLine("");
                        }
                    }
                    #endregion
                }
                #endregion 24Q
                // The directory is created when missing, and an existing file of the same name is
                // deleted before writing. An exception earlier in the method leaves any existing
                // file untouched.
                if (!Directory.Exists(filePath)) System.IO.Directory.CreateDirectory(filePath);
                if (File.Exists(filePath + fileName)) File.Delete(filePath + fileName);

                // The whole body is written at once, after every record has been built and every
                // early return has been passed. StreamWriter with a path uses UTF-8 without a
                // byte-order mark.
                using (StreamWriter outfile = new StreamWriter(filePath + fileName))
                {
                    outfile.Write(sb.ToString());
                }


                // An old error log is removed even when no new warnings exist, so a leftover log
                // never describes an earlier run.
                if (File.Exists(filePath + ErrorLogfileName)) File.Delete(filePath + ErrorLogfileName);
                if (sb2.Length > 0)
                {
                    using (StreamWriter outfile = new StreamWriter(filePath + ErrorLogfileName))
                    {
                        outfile.Write(sb2.ToString());
                    }
                    // The success result stays true when warnings exist. WarnMsg only points the
                    // caller to the log file.
                    WarnMsg = "Some details missing, please view the error log file.";
                }
                return true;
            }
            catch (Exception exc)
            {
                // Every exception is logged against the type named by MYNAMESPACE, and the method
                // returns false without setting ErrMsg or WarnMsg.
                Type objTyp = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Generate24Q e-TDS.", exc, objTyp, ExceptionType.BLLException);
                return false;
            }
        }
        #endregion
    }
}
