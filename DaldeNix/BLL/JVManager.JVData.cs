/*
 * Builds the journal voucher (JV) table for one payroll month from salary figures fetched through
 * the report writer. GetJVData first loads the salary columns and adds a synthetic "new_basic"
 * column. It turns them into page fields, adds a net pay field (and employee fields for formats
 * "2" and "4"), and queries the amounts once. Format "1" then produces a five-column Tally-style
 * summary of DR and CR lines, closed by a round-off line and a bold total. Formats "2" and "4"
 * emit one detailed 31-column line per nonzero amount per employee, with account codes looked up
 * by that employee's grade. The method sets the shared objLoanMasterDB field and changes the date
 * range on the caller's filter object. Any exception is logged and yields null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DraroTro.BO.Loan;
using DraroTro.BO.Salary;
using SylaTec;
using DraroTro.BO;
using DraroTro.DAL.Loan;
using System.Linq;
using System.Text.RegularExpressions;
using DaldeNix.DAL.ReportWriter;
using DraroTro.BLL;
using DaldeNix.DAL;
using SpinePayCommon.BO;
using Microsoft.VisualBasic;

namespace DaldeNix.BLL
{
    public partial class JVManager
    {
        /// <summary>
        /// jvFormat "1" gives the five-column summary; any other value gets the 31-column layout,
        /// but only "2" and "4" fill it, so another value returns that layout with no rows. jvWith
        /// is read only by format "1": "CombineJV" adds net pay credits per report row, "WithEmp"
        /// adds one net pay credit per employee from a second query, and any other value adds no
        /// net pay lines. variableColumns adds extra detailed lines in formats "2"/"4".
        /// ConsiderZeroSal keeps net pay lines whose amount is zero. Returns null on any exception.
        /// </summary>
        public System.Data.DataTable GetJVData(StandardFilters objStandardFilters, ReportFilters objReportFilters, string jvWith, DateTime selectedDate,string jvFormat="1", string[] variableColumns = null, bool ConsiderZeroSal = false)
        {
          try
          {
            // Passed by ref to each report writer call; nothing later in this method reads it.
            string stringPageMessage = string.Empty;
            SalaryColumnDB objSalaryColumnDB = null;
            SalarySlipDB objSalarySlipDB = null;
            ReportWriterDB objReportWriterDB = null;

            bool formatPayAmt = false;
            // formatPayAmt is true only when ValidateWebPay accepts the current user key and
            // ClientID equals the single value tested below. In format "2" it switches on
            // per-employee narrations, loan account codes for deductions and the employee's own
            // account code on net pay lines.
            if (objEssData.ValidateWebPay(objSpineUserIdentity.UserKey))
            {
                if (objEssData.ClientID == 7836) {
                    formatPayAmt = true;
                }
            }
                
            
            // For getting the bank loan code 
            List<LoanMaster> objBankLoanList = null;
            // Assigns the class-level objLoanMasterDB field rather than a local. The format
            // "2"/"4" loop uses it to fetch each employee's loans, and other members of this
            // partial class that read the field see this new instance.
            objLoanMasterDB = new LoanMasterDB(mCompanyCode, objSpineUserIdentity);

            var gradeMgr = new GradeManager(objSpineUserIdentity);
            // The summary format takes its labels and account codes from the first grade of the
            // filter (of all grades when the filter names none), even when the filter covers
            // several grades. The detailed formats look up each employee's own grade instead.
            var objGrade = gradeMgr.GetList(CsharpHelper.ConvertToListInt(objStandardFilters.GradeID))?.FirstOrDefault();

            // dtData is the returned table. dtReportData holds the salary amounts for every
            // format. dtReportData1 is filled only for format "1" with jvWith "WithEmp".
            System.Data.DataTable dtData = null;
            System.Data.DataTable dtReportData = null;
            System.Data.DataTable dtReportData1 = null;

            System.Data.DataRow Row_JVEntry = null;
            // Positions in the five-column format "1" layout, matching the order in which the
            // columns are added below; only format "1" writes through them.
            int  remarksCol = 0;
            int accountCodeCol = 1;
            int particularCol = 2;
            int debitAmtCol = 3;
            int creditAmtCol = 4;

            // "net_sal" is both the caption given to the net pay field and the column name later
            // read from each report row, in both the summary and the detailed formats.
            string net_sal = "net_sal";
            string emp_name = "emp_name";
            string AccountCode = "AccountCode";
            string netSalCol = "";
            // Running totals used only by format "1". They are compared exactly as doubles to
            // decide whether a round-off line is needed and whether the total row appears.
            double totalCredit = 0;
            double totalDebit = 0;

            // In the 31-column layout, index 29 is the OppAccountCode column, so writes through
            // this index store the opposite account of a salary column or grade. The five-column
            // layout never uses it.
            int salaryAccCodeCol = 29;
            //format for tally jv
            dtData = new System.Data.DataTable();
            // The order of these Add calls fixes the positions that the index constants rely on;
            // inserting or reordering a column would shift values into the wrong cells.
            if(jvFormat=="1")
            {
                dtData.Columns.Add(new System.Data.DataColumn("DR/CR", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("AccountCode", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("Particular", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("DebitAmt", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("CreditAmt", typeof(string)));
            }                           
            else
            {
                // Detailed layout for every format other than "1". The constants declared for
                // formats "2"/"4" assume exactly this order, from emp_t_code at 0 to com_name at
                // 30.
                dtData.Columns.Add(new System.Data.DataColumn("emp_t_code", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("ticket_no", typeof(string)));               
                dtData.Columns.Add(new System.Data.DataColumn("emp_name", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("dt", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("mnth", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("year", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("mnth_year", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("AccountCode", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("SalaryCode", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("SalaryHead", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("Amount", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("DRCR", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("Grade", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("Branch", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("Dept", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("DivisionName", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("CategoryName", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("GroupName", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("UnitName", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("BankName", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("DesigName", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("IFSCCode", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("bank_acno", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("AltBankAccNo", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("AltBankAccNo1", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("AltBankAccNo2", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("Narration", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("TrfFlag", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("user_code", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("OppAccountCode", typeof(string)));
                dtData.Columns.Add(new System.Data.DataColumn("com_name", typeof(string)));

            }

            List<DraroTro.BO.Salary.SalaryColumn.PrintInPayslip> objPrintInPaySlipList = null;
            objPrintInPaySlipList = new List<DraroTro.BO.Salary.SalaryColumn.PrintInPayslip>();                                 
            // When PrintInPayslip is 2 the list holds Yes and is passed to GetList as a payslip
            // filter; otherwise an empty list is passed.
            if (objReportFilters.PrintInPayslip == 2)
            {
                    objPrintInPaySlipList.Add(DraroTro.BO.Salary.SalaryColumn.PrintInPayslip.Yes);
            }
                            
            // Get Column List
            objSalaryColumnDB = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);
            // colmasterlist is limited to the filter's grades. It supplies col_name and
            // AccountCode for format "1" and the SalaryHead names for formats "2"/"4". If it comes
            // back null, the whole block is skipped and the table is returned with its columns but
            // no rows.
            var colmasterlist = objSalaryColumnDB.GetList(CsharpHelper.ConvertToListInt(objStandardFilters.GradeID), objPrintInPaySlipList);
            string newBasicLabel;
            if (colmasterlist != null)
            {
                // The label comes from the first grade's TlyBasicName, or "New Basic" when that is
                // empty or no grade was found. Format "1" later compares each particular against
                // this label to choose the basic account code.
                newBasicLabel = string.IsNullOrEmpty(objGrade?.TlyBasicName) ? "New Basic" : objGrade?.TlyBasicName;


                // A synthetic "new_basic" column is put first so that it becomes a page field and
                // the report writer returns its amount. The allowance selection below admits
                // "new_basic" by name, since it does not fit the allowance pattern.
                colmasterlist.Insert(0, new SalaryColumn() { col_code = "new_basic", col_name = newBasicLabel, PrintOrder = 0, slip = SalaryColumn.PrintInPayslip.Yes });
                
                List<PageField> objPageFieldList1 = null;
                objPageFieldList1 = new List<PageField>();
                objSalarySlipDB = new SalarySlipDB(mCompanyCode);
                // Converts the column list into the page fields that tell the report writer which
                // amounts to return.
                objPageFieldList1 = objSalarySlipDB.GetColumnMastFields2(colmasterlist);

                // The requested field is "net_sal" when PrintInPayslip equals Yes and "netpaid"
                // otherwise. Both use the caption net_sal, and every later read goes through
                // row["net_sal"], so the rest of the method does not branch on which field was
                // asked for. The only exceptions are the SalaryCode and SalaryHead values of the
                // detailed net pay line.
                if (objReportFilters.PrintInPayslip == (int)DraroTro.BO.Salary.SalaryColumn.PrintInPayslip.Yes)
                {
                    objPageFieldList1.Add(new PageField()
                    {
                        FieldName = "net_sal",
                        FieldCaption = net_sal,
                        TabName = "ALLOWSAL",
                        DefaultCaption = "Net Salary",
                        ColType = "SALARY"
                    });
                }
                else
                {
                    objPageFieldList1.Add(new PageField()
                    {
                        FieldName = "netpaid",
                        FieldCaption = net_sal,
                        TabName = "ALLOWSAL",
                        DefaultCaption = "Net Paid",
                        ColType = "SALARY"
                    });
                }
                // The detailed formats need each employee's identity, organisation, bank and
                // account fields on every report row. emp_code feeds the per-employee loan lookup,
                // and com_name ends up in the last column. Format "1" does not request these;
                // "WithEmp" adds only name and account code later.
                if (jvFormat == "2" || jvFormat=="4")
                {
                    // For adding EmpInfo cols in Selection list
                    objPageFieldList1.Add(new PageField() { TabName = "empinfo", FieldName = "emp_t_code", FieldCaption = "emp_t_code" });
                    objPageFieldList1.Add(new PageField() { TabName = "empinfo", FieldName = "ticket_no", FieldCaption = "ticket_no" });
                    objPageFieldList1.Add(new PageField() { TabName = "empinfo", FieldName = "emp_name", FieldCaption = "emp_name" });
                    objPageFieldList1.Add(new PageField() { TabName = "empgrade", FieldName = "grade", FieldCaption = "grade" });
                    objPageFieldList1.Add(new PageField() { TabName = "empbranch", FieldName = "branch", FieldCaption = "branch" });
                    objPageFieldList1.Add(new PageField() { TabName = "empdept", FieldName = "dept", FieldCaption = "dept" });
                    objPageFieldList1.Add(new PageField() { TabName = "DivisionMaster", FieldName = "DivisionName", FieldCaption = "DivisionName" });
                    objPageFieldList1.Add(new PageField() { TabName = "EmpCategory", FieldName = "CategoryName", FieldCaption = "CategoryName" });
                    objPageFieldList1.Add(new PageField() { TabName = "EmpGroup", FieldName = "GroupName", FieldCaption = "GroupName" });
                    objPageFieldList1.Add(new PageField() { TabName = "EmpUnit", FieldName = "UnitName", FieldCaption = "UnitName" });
                    objPageFieldList1.Add(new PageField() { TabName = "BankMaster", FieldName = "BankName", FieldCaption = "BankName" });
                    objPageFieldList1.Add(new PageField() { TabName = "DesigMaster", FieldName = "DesigName", FieldCaption = "DesigName" });
                    objPageFieldList1.Add(new PageField() { TabName = "BankMaster", FieldName = "IFSCCode", FieldCaption = "IFSCCode" });
                    objPageFieldList1.Add(new PageField() { TabName = "empinfo", FieldName = "bank_acno", FieldCaption = "bank_acno" });
                    objPageFieldList1.Add(new PageField() { TabName = "empinfo", FieldName = "AltBankAccNo", FieldCaption = "AltBankAccNo" });
                    objPageFieldList1.Add(new PageField() { TabName = "empinfo", FieldName = "AltBankAccNo1", FieldCaption = "AltBankAccNo1" });
                    objPageFieldList1.Add(new PageField() { TabName = "empinfo", FieldName = "AltBankAccNo2", FieldCaption = "AltBankAccNo2" });
                    objPageFieldList1.Add(new PageField() { TabName = "empinfo", FieldName = "AccountCode", FieldCaption = "AccountCode" });
                    objPageFieldList1.Add(new PageField() { TabName = "empinfo", FieldName = "emp_code", FieldCaption = "emp_code" });
                    objPageFieldList1.Add(new PageField() { TabName = "user_info", FieldName = "com_name", FieldCaption = "com_name" });
                     
                }                

                FilterAndFields objFilterAndFields = null;
                objFilterAndFields = new FilterAndFields();
                objFilterAndFields.PageFieldList = objPageFieldList1;
                objFilterAndFields.Filters = objStandardFilters;

                // Uses a fresh ReportFilters for exactly one month: toMnth_year is set to
                // fromMnth_year. Amounts are based on the latest master (BaseOnMasterLatest true,
                // BaseOnMasterActual false), while the supplementary, arrears, batch and
                // payslip-type settings are copied from the caller.
                objFilterAndFields.ReportFilters = new ReportFilters()
                {
                    fromMnth_year = objReportFilters.fromMnth_year,
                    toMnth_year = objReportFilters.fromMnth_year,
                    BaseOnMasterActual = false,
                    BaseOnMasterLatest = true,
                    GetSupplementaryPayslipData = objReportFilters.GetSupplementaryPayslipData,
                    PayslipType = objReportFilters.PayslipType,
                    BatchId = objReportFilters.BatchId,
                    GetYearlyPayslip = objReportFilters.GetYearlyPayslip,
                    Supplementary = objReportFilters.Supplementary,
                    ArrearsPaidIn = objReportFilters.ArrearsPaidIn,
                    ArrearsAdjustIn = objReportFilters.ArrearsAdjustIn,
                    GetArrearsPayslipData = objReportFilters.GetArrearsPayslipData
                       
                };

             // Sets the employee date range to the first and last day of that month.
             // objStandardFilters is the caller's object and the same instance as
             // objFilterAndFields.Filters, so these assignments still reach the query and stay
             // visible to the caller after the method returns.
             objStandardFilters.EmpFromDate = CommonFunctions.GetStartDateOfMonth(objReportFilters.fromMnth_year);
             objStandardFilters.EmpToDate = CommonFunctions.GetLastDateOfMonth(objReportFilters.fromMnth_year);

                    objReportWriterDB = new ReportWriterDB(mCompanyCode);
                    // The first query; its rows drive every format.
                    dtReportData = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref stringPageMessage);

                 if (jvFormat == "1") 
                 {
                  
                    // For "WithEmp", emp_name and AccountCode are added to
                    // objFilterAndFields.PageFieldList, which is the same list as
                    // objPageFieldList1, and a second query is run. Neither name fits the
                    // allowance or deduction pattern, so the lines built from dtReportData are
                    // unchanged.
                    if (jvWith == "WithEmp")
                    {
                        objFilterAndFields.PageFieldList.Add(new PageField()
                        {
                            FieldName = "emp_name",
                            FieldCaption = emp_name,
                            TabName = "empInfo",
                            DefaultCaption = "Employee Name"
                        });

                        objFilterAndFields.PageFieldList.Add(new PageField()
                        {
                            FieldName = "AccountCode",
                            FieldCaption = AccountCode,
                            TabName = "empInfo",
                            DefaultCaption = "Account Code"
                        });

                        dtReportData1 = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref stringPageMessage);
                    }
                    
                    if (dtReportData != null) 
                    {
                        // Allowance fields are a single a or A followed only by digits: "a12" and
                        // "A3" match, while "ab1" and "a12x" do not. "new_basic" is added by name.
                        // Distinct keeps a field listed twice from producing two lines.
                        List<string> fillterColumnsCr = objPageFieldList1.Where(x => Regex.IsMatch(x.FieldName, "^[aA]{1}\\d+$") || x.FieldName == "new_basic").Select(x => x.FieldName).Distinct().ToList();
                        // Deduction fields follow the same pattern with d or D, for example "d5".
                        List<string> fillterColumnsDr = objPageFieldList1.Where(x => Regex.IsMatch(x.FieldName, "^[dD]{1}\\d+$")).Select(x => x.FieldName).Distinct().ToList();

                        double AllownceValue = 0;
                        double DeductionValue = 0;

                        // Each report row contributes its own lines and nothing is merged, so the
                        // same account can appear on several lines when the report returns several
                        // rows.
                        foreach (DataRow row in dtReportData.Rows)
                        {
                            #region  "Added for Allowances"
                            foreach (var allowance in fillterColumnsCr)
                            {
                                // string.Concat turns DBNull into an empty string, which
                                // Conversion.Val reads as 0. Val reads only the leading numeric
                                // part of the text, so blank or missing amounts fail the != 0 test
                                // and produce no line.
                                AllownceValue = Conversion.Val(string.Concat(row[allowance]));
                                if (AllownceValue != 0)
                                {
                                    Row_JVEntry = dtData.NewRow();

                                    Row_JVEntry[particularCol] = colmasterlist.Where(x => x.col_code == allowance).Select(x => x.col_name).FirstOrDefault();
                                    // The comparison ignores case. Any column whose name equals
                                    // the basic label, not only "new_basic", takes the grade's
                                    // JVAccCode, or "Salary A/c - Basic" when that is empty.
                                    if (Row_JVEntry[particularCol].ToString().ToLower() == newBasicLabel.ToLower())
                                    {
                                        Row_JVEntry[accountCodeCol] = string.IsNullOrEmpty(objGrade?.JVAccCode) ? "Salary A/c - Basic" : objGrade?.JVAccCode;
                                    }
                                    else
                                    {
                                        Row_JVEntry[accountCodeCol] = colmasterlist.Where(x => x.col_code == allowance).Select(x => x.AccountCode).FirstOrDefault();
                                    }

                                    // Allowances are debits. A negative value flips to a credit of
                                    // its absolute amount; for example -500 becomes CR 500 and
                                    // adds 500 to totalCredit.
                                    if (AllownceValue < 0)
                                    {
                                        AllownceValue = Math.Abs(AllownceValue);

                                        Row_JVEntry[remarksCol] = "CR";

                                        // Only the credit or the debit cell is set on a line; the
                                        // other stays empty.
                                        Row_JVEntry[creditAmtCol] = objSalarySlipDB.formatData(AllownceValue, 10,"",true);
                                        totalCredit = totalCredit + AllownceValue;
                                    }
                                    else
                                    {
                                        Row_JVEntry[remarksCol] = "DR";

                                        Row_JVEntry[debitAmtCol] = objSalarySlipDB.formatData(AllownceValue, 10,"", true);
                                        totalDebit = totalDebit + AllownceValue;
                                    }
                                    dtData.Rows.Add(Row_JVEntry);
                                }
                            }
                            #endregion

                            #region  "Added for Deductions"
                            foreach (var deduction in fillterColumnsDr)
                            {
                                // Deductions mirror allowances: a positive value is a credit and a
                                // negative one a debit. For example 1200 gives CR 1200, and -200
                                // gives DR 200.
                                DeductionValue = Conversion.Val(string.Concat(row[deduction]));
                                if (DeductionValue != 0)
                                {
                                    Row_JVEntry = dtData.NewRow();
                                    Row_JVEntry[particularCol] = colmasterlist.Where(x => x.col_code == deduction).Select(x => x.col_name).FirstOrDefault();
                                    Row_JVEntry[accountCodeCol] = colmasterlist.Where(x => x.col_code == deduction).Select(x => x.AccountCode).FirstOrDefault();

                                    // This parses the cell again and gets the same value as
                                    // DeductionValue, so the sign test matches the value tested
                                    // above.
                                    if (Conversion.Val(string.Concat(row[deduction])) < 0)
                                    {
                                        DeductionValue = Math.Abs(DeductionValue);
                                        Row_JVEntry[remarksCol] = "DR";
                                        Row_JVEntry[debitAmtCol] = objSalarySlipDB.formatData(DeductionValue, 10,"",true);
                                        totalDebit = totalDebit + DeductionValue;
                                    }
                                    else
                                    {
                                        Row_JVEntry[remarksCol] = "CR";
                                        Row_JVEntry[creditAmtCol] = objSalarySlipDB.formatData(DeductionValue, 10,"", true);
                                        totalCredit = totalCredit + DeductionValue;
                                    }

                                    dtData.Rows.Add(Row_JVEntry);
                                }
                            }
                            #endregion

                            #region  "Added for Net Salary IF Combine JV"
                            double NetPayValue = 0;


                            // net_sal is read for every row but used only when jvWith is
                            // "CombineJV".
                            NetPayValue = Conversion.Val(string.Concat(row[net_sal]));

                            // "CombineJV" credits each row's net pay to the grade's opposite
                            // account, so the debits are balanced by deductions plus net pay. For
                            // example, A1 10000 (DR), D1 1200 (CR) and net 8800 (CR) give totals
                            // of 10000 and 10000, so no round-off line follows. Net pay is not
                            // passed through Math.Abs, so a negative net shows as a negative
                            // credit and lowers totalCredit.
                            if (jvWith == "CombineJV")
                            {
                                if (NetPayValue != 0)
                                {
                                    Row_JVEntry = dtData.NewRow();

                                    Row_JVEntry[remarksCol] = "CR";
                                    Row_JVEntry[accountCodeCol] = string.IsNullOrEmpty(objGrade?.JVOppAccCode) ? "Salary A/c" : objGrade?.JVOppAccCode;
                                    // When objGrade is null, objGrade?.TlyNetSalName is null and
                                    // the fallback "Net Salary" is used, so objGrade.TlyNetSalName
                                    // is reached only for a non-null grade.
                                    Row_JVEntry[particularCol] = string.IsNullOrEmpty(objGrade?.TlyNetSalName) ? "Net Salary" : objGrade.TlyNetSalName;
                                    Row_JVEntry[debitAmtCol] = string.Empty;
                                    Row_JVEntry[creditAmtCol] = objSalarySlipDB.formatData(NetPayValue, 10,"", true);

                                    totalCredit = totalCredit + NetPayValue;

                                    dtData.Rows.Add(Row_JVEntry);
                                }
                            }
                            #endregion
                        }
                    }

                    // Added for EmpInfo for Particular Emp JV
                    if (jvWith == "WithEmp")
                    {
                        // Each row of the second query gives one credit line with the employee's
                        // AccountCode (empty when blank) and name. Rows with zero net pay are
                        // skipped unless ConsiderZeroSal is set, and the amount keeps its sign.
                        if (dtReportData1 != null)
                        {
                            string empname = "";
                            double empNetSal = 0;

                            foreach (DataRow rowEmp in dtReportData1.Rows)
                            {
                                empname = "";
                                if (rowEmp[emp_name] != null)
                                {
                                    // Convert.ToString turns DBNull into an empty string, so a
                                    // missing name leaves the particular blank.
                                    empname = Convert.ToString(rowEmp[emp_name]);
                                }

                                empNetSal = 0;
                                empNetSal = Conversion.Val(string.Concat(rowEmp[net_sal]));

                                if (ConsiderZeroSal || Convert.ToDouble(empNetSal) != 0)
                                {
                                    Row_JVEntry = dtData.NewRow();

                                    Row_JVEntry[remarksCol] = "CR";
                                    Row_JVEntry[accountCodeCol] = string.IsNullOrEmpty(Convert.ToString(rowEmp[AccountCode]))?"": rowEmp[AccountCode].ToString();
                                    Row_JVEntry[particularCol] = empname;
                                    Row_JVEntry[creditAmtCol] = objSalarySlipDB.formatData(empNetSal, 10,"", true);

                                    totalCredit = totalCredit + empNetSal;

                                    dtData.Rows.Add(Row_JVEntry);
                                }
                            }
                        }
                    }

                    // For Round off difference
                    if (totalCredit != totalDebit)
                    {
                        // Debits exceed credits here, so the difference is posted as CR and added
                        // to totalCredit so that both totals match.
                        if (totalCredit < totalDebit)
                        {
                            Row_JVEntry = dtData.NewRow();

                            Row_JVEntry[remarksCol] = "CR";
                            Row_JVEntry[accountCodeCol] = "Round Off Diff.";
                            Row_JVEntry[particularCol] = "";
                            // When debits exceed credits, the gap becomes a credit line. For
                            // example, debit 10000 and credit 9999.5 give CR 0.5. With jvWith
                            // neither "CombineJV" nor "WithEmp", no net pay lines exist, so the
                            // whole net pay lands here: debit 10000 and credit 1200 give "Round
                            // Off Diff." CR 8800.
                            Row_JVEntry[creditAmtCol] = objSalarySlipDB.formatData((totalDebit - totalCredit),10,"",true) ;
                            totalCredit = totalCredit + (totalDebit - totalCredit);
                            dtData.Rows.Add(Row_JVEntry);
                        }
                        else
                        {
                            // Credits exceed debits here, so the difference is posted as DR and
                            // added to totalDebit.
                            Row_JVEntry = dtData.NewRow();

                            Row_JVEntry[remarksCol] = "DR";
                            Row_JVEntry[accountCodeCol] = "Round Off Diff.";
                            Row_JVEntry[particularCol] = "";
                            // For example, credit 10000 and debit 9990 give DR 10, after which
                            // both totals read 10000.
                            Row_JVEntry[debitAmtCol] = objSalarySlipDB.formatData((totalCredit - totalDebit), 10,"", true);
                            totalDebit = totalDebit + (totalCredit - totalDebit);
                            dtData.Rows.Add(Row_JVEntry);
                        }
                    }

                    // The total row appears only when both totals are nonzero, so a month with no
                    // amounts returns the header only. The label sits in the account code column,
                    // and the amount strings carry HTML bold tags inside the cell text.
                    if (totalDebit != 0 && totalCredit != 0)
                   {
                       Row_JVEntry = dtData.NewRow();
                       Row_JVEntry[remarksCol] = "";
                       Row_JVEntry[accountCodeCol] = "<b>Total Amount</b>";
                       Row_JVEntry[particularCol] = "";
                       Row_JVEntry[debitAmtCol] = "<b>" + objSalarySlipDB.formatData(totalDebit, 10,"", true) + "</b>";
                       Row_JVEntry[creditAmtCol] = "<b>" + objSalarySlipDB.formatData(totalCredit, 10,"", true) + "</b>";
                       dtData.Rows.Add(Row_JVEntry);
                   }

                 }
                 else if(jvFormat=="2" || jvFormat=="4")
                 {
                 //    From the above fetched data table
                     if (dtReportData != null)
                     {
                            // Positions in the 31-column layout; they must follow the column order
                            // added for formats other than "1".
                            int emp_t_code = 0;
                            int ticket_no = 1;
                            int emp_name_Col = 2;
                            int dt = 3;
                            int mnth = 4;
                            int yr = 5;
                            int mnth_year = 6;
                            int AccountCodeCol = 7;
                            int salaryCode = 8;
                            int salaryHead = 9;
                            int amountCol = 10;
                            int drcr = 11;
                            int grade = 12;
                            int branch = 13;
                            int dept = 14;
                            int division = 15;
                            int empCategory = 16;
                            int empGroup = 17;
                            int empUnit = 18;
                            int bankName = 19;
                            int desigName = 20;
                            int ifsccode = 21;
                            int bankAccNo = 22;
                            int AltBankAccNo = 23;
                            int AltBankAccNo1 = 24;
                            int AltBankAccNo2 = 25;
                            int narration = 26;
                            int trfFlag = 27;
                            int user_code = 28;
                            // Index 30 is the com_name column; it receives the com_name value read
                            // from each report row.
                            int OppAccountCodeCol = 30;

                            string emp_t_codeVal = "";
                            string ticket_noVal = "";
                            string empNameVal = "";
                            string gradeVal = "";
                            string branchVal = "";
                            string deptVal = "";
                            string divisionVal = "";
                            string empCategoryVal = "";
                            string empGroupVal = "";
                            string empUnitVal = "";
                            string BankNameVal = "";
                            string DesigNameVal = "";
                            string IFSCCodeVal = "";
                            string BankAccNoVal = "";
                            string AltBankAccNoVal = "";
                            string AltBankAccNoVal1 = "";
                            string AltBankAccNoVal2 = "";
                            string user_codeVal = "";

                            // netSalCol is used only by the net pay line of the detailed formats.
                            netSalCol = "net_sal";

                            // The same allowance and deduction selection as format "1": a or d
                            // followed by digits, plus "new_basic" among allowances.
                            var fillterColumnsCr = objPageFieldList1.Where(x => Regex.IsMatch(x.FieldName, "^[aA]{1}\\d+$") || x.FieldName == "new_basic").Select(x => x.FieldName).Distinct().ToList();
                            var fillterColumnsDr = objPageFieldList1.Where(x => Regex.IsMatch(x.FieldName, "^[dD]{1}\\d+$")).Select(x => x.FieldName).Distinct().ToList();

                            DraroTro.BLL.GradeManager objGradeManager = null;
                            objGradeManager = new DraroTro.BLL.GradeManager(objSpineUserIdentity);
                            List<DraroTro.BO.Grade> objGradeList = null;
                            // All grades are loaded once. Each line then finds the employee's own
                            // grade by case-insensitive name, unlike the summary, which uses only
                            // the first grade of the filter. A grade name with no match yields
                            // null from FirstOrDefault.
                            objGradeList = objGradeManager.GetList();

                       var SalColumnMgr = new SalaryColumnManager(objSpineUserIdentity);
                       // Salary columns, each carrying its grade. Account and opposite account
                       // codes are found by col_code plus grade name, so a column with no entry
                       // for the employee's grade gets null codes.
                       var ObjSalColumnList = SalColumnMgr.GetList(0);


                            foreach (DataRow row in dtReportData.Rows)
                            {
                                 // These cells exist only because the employee fields were
                                 // requested for formats "2"/"4". A missing column throws, which
                                 // ends in the catch block and a null result.
                                 emp_t_codeVal = Convert.ToString(row["emp_t_code"]);
                                 ticket_noVal = Convert.ToString(row["ticket_no"]);

                                 empNameVal = Convert.ToString(row["emp_name"]);
                                 gradeVal = Convert.ToString(row["grade"]);
                                 branchVal = Convert.ToString(row["branch"]);
                                 deptVal = Convert.ToString(row["dept"]);

                                 divisionVal = Convert.ToString(row["DivisionName"]);
                                 empCategoryVal = Convert.ToString(row["CategoryName"]);
                                 empGroupVal = Convert.ToString(row["GroupName"]);
                                 empUnitVal = Convert.ToString(row["UnitName"]);
                                 BankNameVal = Convert.ToString(row["BankName"]);
                                 DesigNameVal = Convert.ToString(row["DesigName"]);
                                 IFSCCodeVal = Convert.ToString(row["IFSCCode"]);
                                 BankAccNoVal = Convert.ToString(row["bank_acno"]);
                                 AltBankAccNoVal = Convert.ToString(row["AltBankAccNo"]);
                                 AltBankAccNoVal1 = Convert.ToString(row["AltBankAccNo1"]);
                                 AltBankAccNoVal2 = Convert.ToString(row["AltBankAccNo2"]);
                                 // user_codeVal holds com_name, not a user code; it is what the
                                 // lines write into column 30.
                                 user_codeVal = Convert.ToString(row["com_name"]);
                                 // Loans are fetched once per report row, so each employee costs
                                 // one lookup. Only format "2" with formatPayAmt reads the list.
                                 // emp_code must convert to an int or the method fails into the
                                 // catch block.
                                 objBankLoanList = objLoanMasterDB.GetList(objSpineUserIdentity, null, Convert.ToInt32(row["emp_code"]), 0);

                                 //Allowances
                                 foreach (var allowance in fillterColumnsCr)
                                 {
                                     // Each nonzero allowance gives one line carrying the employee
                                     // and organisation fields.
                                     if (Conversion.Val(string.Concat(row[allowance])) != 0)
                                    {
                                        Row_JVEntry = dtData.NewRow();

                                        Row_JVEntry[emp_t_code] = emp_t_codeVal;
                                        Row_JVEntry[ticket_no] = ticket_noVal;
                                        Row_JVEntry[emp_name_Col] = empNameVal;
                                        Row_JVEntry[dt] = GetDateString(selectedDate);
                                        Row_JVEntry[mnth] = CommonFunctions.GetMnthFromMnthYear(objReportFilters.fromMnth_year);
                                        Row_JVEntry[yr] = CommonFunctions.GetYearFromMnthYear(objReportFilters.fromMnth_year);
                                        // "new_basic" has no salary column of its own here, so its
                                        // account code and head come from the employee's grade
                                        // (JVAccCode and TlyBasicName).
                                        if (allowance.ToLower().ToString() == "new_basic")
                                        {
                                            Row_JVEntry[AccountCodeCol] = objGradeList.Where(x => x.grade.ToLower() == gradeVal.ToLower()).Select(x => x.JVAccCode).FirstOrDefault();
                                            //Here we put Salary column name
                                            Row_JVEntry[salaryHead] = objGradeList.Where(x => x.grade.ToLower() == gradeVal.ToLower()).Select(x => x.TlyBasicName).FirstOrDefault();
                                        }
                                        else
                                        {
                                            // Other allowances take the account code defined for
                                            // that column in the employee's grade, and the head
                                            // name from colmasterlist.
                                            Row_JVEntry[AccountCodeCol] = ObjSalColumnList.Where(x => x.col_code == allowance.ToString() && x.objGrade.grade.ToLower() == gradeVal.ToLower()).Select(x => x.AccountCode).FirstOrDefault();
                                            //Here we put Salary column name
                                            var tempMasterCol = colmasterlist.Where(x => x.col_code.ToLower() == Convert.ToString(allowance).ToLower());
                                            Row_JVEntry[salaryHead] = tempMasterCol.Select(x => x.col_name).FirstOrDefault();
                                        }

                                        // The opposite account is looked up by column code and
                                        // grade for every allowance, including "new_basic".
                                        Row_JVEntry[salaryAccCodeCol] = ObjSalColumnList.Where(x => x.col_code == allowance.ToString() && x.objGrade.grade.ToLower() == gradeVal.ToLower()).Select(x => x.OppAccountCode).FirstOrDefault();

                                        Row_JVEntry[mnth_year] = objReportFilters.fromMnth_year;
                                        Row_JVEntry[salaryCode] = Convert.ToString(allowance);
                                        // Amount is always the absolute value, and the sign moves
                                        // to DRCR: a positive allowance is DR and a negative one
                                        // is CR. For example, -750 gives Amount "750" and DRCR
                                        // "CR".
                                        Row_JVEntry[amountCol] = Convert.ToString(Math.Abs(Conversion.Val(string.Concat(row[allowance]))));

                                        if (Conversion.Val(string.Concat(row[allowance])) < 0)
                                        {
                                            Row_JVEntry[drcr] = "CR";
                                        }
                                        else
                                        {
                                            Row_JVEntry[drcr] = "DR";
                                        }

                                        Row_JVEntry[grade] = gradeVal;
                                        Row_JVEntry[branch] = branchVal;
                                        Row_JVEntry[dept] = deptVal;

                                        Row_JVEntry[division] = divisionVal;
                                        Row_JVEntry[empCategory] = empCategoryVal;
                                        Row_JVEntry[empGroup] = empGroupVal;
                                        Row_JVEntry[empUnit] = empUnitVal;
                                        Row_JVEntry[bankName] = BankNameVal;
                                        Row_JVEntry[desigName] = DesigNameVal;
                                        Row_JVEntry[ifsccode] = Convert.ToString(IFSCCodeVal);
                                        Row_JVEntry[bankAccNo] = Convert.ToString(BankAccNoVal);
                                        Row_JVEntry[AltBankAccNo] = Convert.ToString(AltBankAccNoVal);
                                        Row_JVEntry[AltBankAccNo1] = Convert.ToString(AltBankAccNoVal1);
                                        Row_JVEntry[AltBankAccNo2] = Convert.ToString(AltBankAccNoVal2);

                                        // `&` evaluates both sides but gives the same result as
                                        // &&. For "new_basic" the narration uses the code
                                        // "new_basic"; other allowances use the head name. The
                                        // text starts with a space, then the code or head, "Salary
                                        // for the", the month name from GetMonthYearName with
                                        // "MMM", then "-Emp" and the employee code.
                                        if (jvFormat == "2" & formatPayAmt == true)
                                        {
                                            string salColCode = (allowance.ToLower().ToString() == "new_basic" ? Convert.ToString(Row_JVEntry[salaryCode]) : Convert.ToString(Row_JVEntry[salaryHead]));
                                            Row_JVEntry[narration] = " " + salColCode + " Salary for the " + CommonFunctions.GetMonthYearName(objReportFilters.fromMnth_year, "MMM") + "-Emp " + emp_t_codeVal;
                                        }
                                        else
                                        {
                                            Row_JVEntry[narration] = "Salary for the " + CommonFunctions.GetMonthYearName(objReportFilters.fromMnth_year, "MMM");
                                        }

                                        // Every detailed line gets TrfFlag "0" and the current
                                        // user's id in user_code.
                                        Row_JVEntry[trfFlag] = "0";
                                        Row_JVEntry[user_code] = Convert.ToString(objSpineUserIdentity.UserId);
                                        Row_JVEntry[OppAccountCodeCol] = Convert.ToString(user_codeVal);                                       

                                        dtData.Rows.Add(Row_JVEntry);
                                    }
                                }

                                 //Deductions

                                 foreach (var deduction in fillterColumnsDr)
                                 {
                                     // Each nonzero deduction gives one line; unlike allowances,
                                     // the head always comes from colmasterlist.
                                     if (Conversion.Val(string.Concat(row[deduction])) != 0)
                                     {
                                         Row_JVEntry = dtData.NewRow();

                                         Row_JVEntry[emp_t_code] = emp_t_codeVal;
                                         Row_JVEntry[ticket_no] = ticket_noVal;
                                         Row_JVEntry[emp_name_Col] = empNameVal;
                                         Row_JVEntry[dt] = GetDateString(selectedDate);
                                         Row_JVEntry[mnth] = CommonFunctions.GetMnthFromMnthYear(objReportFilters.fromMnth_year);
                                         Row_JVEntry[yr] = CommonFunctions.GetYearFromMnthYear(objReportFilters.fromMnth_year);
                                         Row_JVEntry[mnth_year] = objReportFilters.fromMnth_year;
                                         Row_JVEntry[salaryAccCodeCol] = ObjSalColumnList.Where(x => x.col_code == deduction.ToString() && x.objGrade.grade.ToLower() == gradeVal.ToLower()).Select(x => x.OppAccountCode).FirstOrDefault();
                                         Row_JVEntry[salaryCode] = Convert.ToString(deduction);
                                         //Here we put Salary column name
                                         Row_JVEntry[salaryHead] = colmasterlist.Where(x => x.col_code.ToLower() == Convert.ToString(deduction).ToLower()).Select(x => x.col_name).FirstOrDefault();
                                         // Deduction signs are the reverse of allowances: a
                                         // positive amount is CR and a negative one DR, with
                                         // Amount holding the absolute value.
                                         Row_JVEntry[amountCol] = Convert.ToString(Math.Abs(Conversion.Val(string.Concat(row[deduction]))));

                                         if (Conversion.Val(string.Concat(row[deduction])) < 0)
                                         {
                                             Row_JVEntry[drcr] = "DR";
                                         }
                                         else
                                         {
                                             Row_JVEntry[drcr] = "CR";
                                         }

                                         Row_JVEntry[grade] = gradeVal;
                                         Row_JVEntry[branch] = branchVal;
                                         Row_JVEntry[dept] = deptVal;

                                         Row_JVEntry[division] = divisionVal;
                                         Row_JVEntry[empCategory] = empCategoryVal;
                                         Row_JVEntry[empGroup] = empGroupVal;
                                         Row_JVEntry[empUnit] = empUnitVal;
                                         Row_JVEntry[bankName] = BankNameVal;
                                         Row_JVEntry[desigName] = DesigNameVal;
                                         Row_JVEntry[ifsccode] = Convert.ToString(IFSCCodeVal);
                                         Row_JVEntry[bankAccNo] = Convert.ToString(BankAccNoVal);

                                         // Loan account code for company loans
                                         if (jvFormat == "2" & formatPayAmt == true && objBankLoanList != null && objBankLoanList.Count() > 0)
                                         {
                                             if (objBankLoanList.Any(a => a.loan_code.ToString() == Convert.ToString((Row_JVEntry[salaryCode]))))
                                             {
                                                 Row_JVEntry[AccountCodeCol] = objBankLoanList.Where(a => a.loan_code.ToString() == Convert.ToString((Row_JVEntry[salaryCode]))).Select(a => a.loan_ac_code).FirstOrDefault();
                                             }
                                             else if (objBankLoanList.Any(a => a.IntCode.ToString() == Convert.ToString(Row_JVEntry[salaryCode])))
                                             {
                                                 Row_JVEntry[AccountCodeCol] = objBankLoanList.Where(a => a.IntCode.ToString() == Convert.ToString(Row_JVEntry[salaryCode])).Select(a => a.loan_ac_code).FirstOrDefault();
                                             }
                                             else
                                             {
                                                 Row_JVEntry[AccountCodeCol] = ObjSalColumnList.Where(x => x.col_code == deduction.ToString() && x.objGrade.grade.ToLower() == gradeVal.ToLower()).Select(x => x.AccountCode).FirstOrDefault();
                                             }
                                         }
                                         else
                                         {
                                             Row_JVEntry[AccountCodeCol] = ObjSalColumnList.Where(x => x.col_code == deduction.ToString() && x.objGrade.grade.ToLower() == gradeVal.ToLower()).Select(x => x.AccountCode).FirstOrDefault();
                                         }


                                         Row_JVEntry[AltBankAccNo] = Convert.ToString(AltBankAccNoVal);
                                         Row_JVEntry[AltBankAccNo1] = Convert.ToString(AltBankAccNoVal1);
                                         Row_JVEntry[AltBankAccNo2] = Convert.ToString(AltBankAccNoVal2);
                                         if (jvFormat == "2" & formatPayAmt == true)
                                         {
                                             Row_JVEntry[narration] = string.Format(" {0} Salary for the {1}-Emp {2}", Row_JVEntry[salaryHead], CommonFunctions.GetMonthYearName(objReportFilters.fromMnth_year, "MMM"), emp_t_codeVal);
                                         }
                                         else
                                         {
                                             Row_JVEntry[narration] = "Salary for the " + CommonFunctions.GetMonthYearName(objReportFilters.fromMnth_year, "MMM");
                                         }

                                         Row_JVEntry[trfFlag] = "0";
                                         Row_JVEntry[user_code] = Convert.ToString(objSpineUserIdentity.UserId);
                                         Row_JVEntry[OppAccountCodeCol] =Convert.ToString(user_codeVal);                                        

                                         dtData.Rows.Add(Row_JVEntry);
                                     }
                                 }

                                 /*********** Added for Variable columns */
                                 var fillterVariableColumns = new List<string>();
                                 // Entries are compared with the lowercased FieldName, so only
                                 // lowercase entries can match. Only fields already in the page
                                 // field list qualify. A null array adds no variable lines.
                                 if (variableColumns != null)
                                 {
                                     fillterVariableColumns = objPageFieldList1.Where(x => variableColumns.Contains(x.FieldName.ToLower())).Select(x => x.FieldName).Distinct().ToList();
                                 }

                                 // Variable lines are added on top of the allowance and deduction
                                 // lines, so a listed code that also fits one of those patterns
                                 // yields a second line for the same amount.
                                 foreach (var variable in fillterVariableColumns)
                                 {
                                     if (Conversion.Val(string.Concat(row[variable])) != 0)
                                     {
                                         Row_JVEntry = dtData.NewRow();

                                         Row_JVEntry[emp_t_code] = emp_t_codeVal;
                                         Row_JVEntry[ticket_no] = ticket_noVal;
                                         Row_JVEntry[emp_name_Col] = empNameVal;
                                         Row_JVEntry[dt] = GetDateString(selectedDate);
                                         Row_JVEntry[mnth] = CommonFunctions.GetMnthFromMnthYear(objReportFilters.fromMnth_year);
                                         Row_JVEntry[yr] = CommonFunctions.GetYearFromMnthYear(objReportFilters.fromMnth_year);
                                         Row_JVEntry[mnth_year] = objReportFilters.fromMnth_year;
                                         Row_JVEntry[AccountCodeCol] = ObjSalColumnList.Where(x => x.col_code == variable.ToString() && x.objGrade.grade.ToLower() == gradeVal.ToLower()).Select(x => x.AccountCode).FirstOrDefault();
                                         Row_JVEntry[salaryAccCodeCol] = ObjSalColumnList.Where(x => x.col_code == variable.ToString() && x.objGrade.grade.ToLower() == gradeVal.ToLower()).Select(x => x.OppAccountCode).FirstOrDefault();
                                         Row_JVEntry[salaryCode] = Convert.ToString(variable);
                                         //Here we put Salary column name
                                         Row_JVEntry[salaryHead] = colmasterlist.Where(x => x.col_code.ToLower() == Convert.ToString(variable).ToLower()).Select(x => x.col_name).FirstOrDefault();
                                         Row_JVEntry[amountCol] = Convert.ToString(Math.Abs(Conversion.Val(string.Concat(row[variable]))));

                                         // Signs follow the deduction rule: positive is CR,
                                         // negative is DR.
                                         if (Conversion.Val(string.Concat(row[variable])) < 0)
                                         {
                                             Row_JVEntry[drcr] = "DR";
                                         }
                                         else
                                         {
                                             Row_JVEntry[drcr] = "CR";
                                         }

                                         Row_JVEntry[grade] = gradeVal;
                                         Row_JVEntry[branch] = branchVal;
                                         Row_JVEntry[dept] = deptVal;

                                         Row_JVEntry[division] = divisionVal;
                                         Row_JVEntry[empCategory] = empCategoryVal;
                                         Row_JVEntry[empGroup] = empGroupVal;
                                         Row_JVEntry[empUnit] = empUnitVal;
                                         Row_JVEntry[bankName] = BankNameVal;
                                         Row_JVEntry[desigName] = DesigNameVal;
                                         Row_JVEntry[ifsccode] = Convert.ToString(IFSCCodeVal);
                                         Row_JVEntry[bankAccNo] = Convert.ToString(BankAccNoVal);
                                         Row_JVEntry[AltBankAccNo] = Convert.ToString(AltBankAccNoVal);
                                         Row_JVEntry[AltBankAccNo1] = Convert.ToString(AltBankAccNoVal1);
                                         Row_JVEntry[AltBankAccNo2] = Convert.ToString(AltBankAccNoVal2);

                                         if (jvFormat == "2" & formatPayAmt == true)
                                         {
                                             // As with deductions, the per-employee narration uses
                                             // the head name from colmasterlist.
                                             Row_JVEntry[narration] = string.Format(" {0} Salary for the {1}-Emp {2}", Row_JVEntry[salaryHead], CommonFunctions.GetMonthYearName(objReportFilters.fromMnth_year, "MMM"), emp_t_codeVal);
                                         }
                                         else
                                         {
                                             Row_JVEntry[narration] = "Salary for the " + CommonFunctions.GetMonthYearName(objReportFilters.fromMnth_year, "MMM");
                                         }

                                         Row_JVEntry[trfFlag] = "0";
                                         Row_JVEntry[user_code] = Convert.ToString(objSpineUserIdentity.UserId);
                                         Row_JVEntry[OppAccountCodeCol] = Convert.ToString(user_codeVal);

                                         dtData.Rows.Add(Row_JVEntry);
                                     }
                                 }
                                 /***********/

                                // Net Pay
                                 if (Conversion.Val(string.Concat(row[netSalCol])) != 0 | ConsiderZeroSal == true)
                                 {
                                     // A net pay line is added when the net amount is nonzero, or
                                     // always when ConsiderZeroSal is set (`|` evaluates both
                                     // sides). Positive net pay is CR and negative is DR, with
                                     // Amount absolute. The amount always comes from the net_sal
                                     // column, whichever net field was requested.
                                     Row_JVEntry = dtData.NewRow();
                                     Row_JVEntry[emp_t_code] = emp_t_codeVal;
                                     Row_JVEntry[ticket_no] = ticket_noVal;
                                     Row_JVEntry[emp_name_Col] = empNameVal;
                                     Row_JVEntry[dt] = GetDateString(selectedDate);
                                     Row_JVEntry[mnth] = CommonFunctions.GetMnthFromMnthYear(objReportFilters.fromMnth_year);
                                     Row_JVEntry[yr] = CommonFunctions.GetYearFromMnthYear(objReportFilters.fromMnth_year);
                                     Row_JVEntry[mnth_year] = objReportFilters.fromMnth_year;

                                     // The opposite account is the grade's JVOppAccCode, found by
                                     // the employee's grade name.
                                     Row_JVEntry[salaryAccCodeCol] = objGradeList.Where(x => x.grade.ToLower() == gradeVal.ToLower()).Select(x => x.JVOppAccCode).FirstOrDefault();
                                     // SalaryCode is "net_sal" when PrintInPayslip equals Yes and
                                     // "net_paid" otherwise. The head is the grade's TlyNetSalName
                                     // in the first case and the literal "net_paid" in the second.
                                     Row_JVEntry[salaryCode] = objReportFilters.PrintInPayslip == (int)DraroTro.BO.Salary.SalaryColumn.PrintInPayslip.Yes ? netSalCol : "net_paid";
                                     Row_JVEntry[salaryHead] = objReportFilters.PrintInPayslip == (int)DraroTro.BO.Salary.SalaryColumn.PrintInPayslip.Yes ? objGradeList.Where(x => x.grade.ToLower() == gradeVal.ToLower()).Select(x => x.TlyNetSalName).FirstOrDefault() : "net_paid";
                                     Row_JVEntry[amountCol] = Convert.ToString(Math.Abs(Conversion.Val(string.Concat(row[netSalCol]))));

                                     if (Conversion.Val(string.Concat(row[netSalCol])) < 0)
                                     {
                                         Row_JVEntry[drcr] = "DR";
                                     }
                                     else
                                     {
                                         Row_JVEntry[drcr] = "CR";
                                     }

                                     Row_JVEntry[grade] = gradeVal;
                                     Row_JVEntry[branch] = branchVal;
                                     Row_JVEntry[dept] = deptVal;
                                     Row_JVEntry[division] = divisionVal;
                                     Row_JVEntry[empCategory] = empCategoryVal;
                                     Row_JVEntry[empGroup] = empGroupVal;
                                     Row_JVEntry[empUnit] = empUnitVal;
                                     Row_JVEntry[bankName] = BankNameVal;
                                     Row_JVEntry[desigName] = DesigNameVal;
                                     Row_JVEntry[ifsccode] = Convert.ToString(IFSCCodeVal);
                                     Row_JVEntry[bankAccNo] = Convert.ToString(BankAccNoVal);
                                     Row_JVEntry[AltBankAccNo] = Convert.ToString(AltBankAccNoVal);
                                     Row_JVEntry[AltBankAccNo1] = Convert.ToString(AltBankAccNoVal1);
                                     Row_JVEntry[AltBankAccNo2] = Convert.ToString(AltBankAccNoVal2);

                                     if (jvFormat == "2" & formatPayAmt == true)
                                     {
                                         // Both conditions hold together, given how SalaryCode was
                                         // set, so the line takes the employee's own AccountCode
                                         // from the report row when PrintInPayslip is Yes and the
                                         // grade's JVOppAccCode otherwise. This narration uses
                                         // SalaryCode rather than the head name.
                                         Row_JVEntry[AccountCodeCol] = Convert.ToString(Row_JVEntry[salaryCode]) == "net_sal" & objReportFilters.PrintInPayslip == (int)DraroTro.BO.Salary.SalaryColumn.PrintInPayslip.Yes 
                                                ? Convert.ToString(string.Concat(row["AccountCode"])) : objGradeList.Where(x => x.grade.ToLower() == gradeVal.ToLower()).Select(x => x.JVOppAccCode).FirstOrDefault(); 
                                         Row_JVEntry[narration] = string.Format(" {0} Salary for the {1}-Emp {2}", Row_JVEntry[salaryCode], CommonFunctions.GetMonthYearName(objReportFilters.fromMnth_year, "MMM"), emp_t_codeVal);
                                     }
                                     else
                                     {
                                         // Outside format "2" with formatPayAmt, net pay always
                                         // goes to the grade's JVOppAccCode.
                                         Row_JVEntry[AccountCodeCol] = objGradeList.Where(x => x.grade.ToLower() == gradeVal.ToLower()).Select(x => x.JVOppAccCode).FirstOrDefault();
                                         Row_JVEntry[narration] = "Salary for the " + CommonFunctions.GetMonthYearName(objReportFilters.fromMnth_year, "MMM");
                                     }
                                     Row_JVEntry[trfFlag] = "0";
                                     Row_JVEntry[user_code] = Convert.ToString(objSpineUserIdentity.UserId);
                                     Row_JVEntry[OppAccountCodeCol] = Convert.ToString(user_codeVal); 
                                     dtData.Rows.Add(Row_JVEntry);
                                 }
                            }
                        }                                        
                 }
    
            }
            // The table can have columns and no rows: when no column list was found, when no
            // amount was nonzero, or when the format is neither "1", "2" nor "4".
            return dtData;
          }
          catch (Exception ex)
          {
            // Every exception, whatever its source, is logged with the type named by MYNAMESPACE
            // and ExceptionType.Sql. The method then returns null, so callers must treat null
            // (failure) apart from a table with no rows.
            Type objMYType = Type.GetType(MYNAMESPACE);
            SylaTec.ExceptionHandler.ExceptionLog("Error occured while genrating JV data.", ex, objMYType, SylaTec.ExceptionHandler.ExceptionType.Sql);
            return null;
          }
        }
    }
}
