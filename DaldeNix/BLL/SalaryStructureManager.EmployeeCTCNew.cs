/*
 * Builds an employee cost-to-company report for a filtered set of employees. The result is either
 * one set of HTML blocks per employee, keyed by employee code, or a single HTML table that ends
 * with a totals row. It first loads employee details, the company's statutory column codes, and
 * each grade's earning, deduction, variable and reimbursement columns. It then reads the
 * per-employee amounts and walks grade by grade and employee by employee. Each section is
 * formatted monthly and, when asked, annually, and is summed into gross, deduction, take-home,
 * outside-payroll and cost-to-company figures. Class fields hold the statutory codes and the
 * current employee's flags during the walk.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic;
using Newtonsoft.Json;
using SylaTec;
using SpineDBHelper;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BLL;
using DraroTro.BLL.Reim;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.DAL;
using DaldeNix.DAL;
namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {
        /// <summary>
        /// Returns a Dictionary&lt;string, List&lt;MacroTemplate&gt;&gt; when CTCReportType is 1
        /// and a CTCTabular for any other report type. The result is null when no employee table
        /// comes back, when the column setup lookup fails, or when any exception is caught; in the
        /// last two cases errMsg carries the message. A null objEmployeeCTC fails inside the try
        /// and so also ends in a null result with errMsg set.
        /// </summary>
        public object GetEmployeeCTCDataNew(StandardFilters objStandardFilters, EmployeeCTC objEmployeeCTC, ref string errMsg)
        {
            // Result for report type 1: one entry per employee code, each holding that employee's
            // named HTML blocks. It is created only once the grade list is known, so early exits
            // return it as null.
            Dictionary<string, List<MacroTemplate>> CTCData = null;
            // Result for other report types. It is built only after the whole table, totals row
            // included, has been closed, so it stays null if templates are missing or no data was
            // found.
            CTCTabular ctcTabularText = null;
            // One row per employee with the detail columns plus GradeId and emp_code. It drives
            // both the grade loop and the per-employee loop.
            DataTable tblEmpCTC = null;
            // Reimbursement rows from ReimMasterManager, possibly several per employee, each
            // carrying col_name, amt and round_to.
            DataTable tblBondCTC = null;
            // Holds basic, new_basic and month_daily per employee. It is the source for
            // recomputing the new basic that opens the allowance section.
            DataTable tblSlipCTC = null;
            // Local builder that collects the tabular HTML for report types other than 1. The
            // class member of the same name is reached only through this-qualified access when the
            // result is built.
            StringBuilder sbMainHeader = new StringBuilder();

            // Per-employee values taken from the employee row. A lab flag of 1 enables slab-based
            // PT, and the state id is passed to the slab calculation.
            int mLab_Flag = 0,
                mState_Id = 0;

            // Monthly new basic of the current employee, as returned by calculateNewBasic.
            double mBasic = 0;
            // mT_Basic is twelve times the basic, mGross sums the monthly allowances, mT_Gross is
            // the monthly total gross and mDeduction sums the monthly deductions.
            double mT_Basic = 0,
                mGross = 0,
                mT_Gross = 0,
                mDeduction = 0;
            // Annual accumulators: mALL_T_Gross holds the annual gross, mALL_T_Deduction the
            // annual reimbursements, mALL_B_Deduction the annual deductions and mALL_D_Deduction
            // the annual variables.
            double mALL_T_Gross = 0,
                mALL_T_Deduction = 0,
                mALL_B_Deduction = 0,
                mALL_D_Deduction = 0;

            // For Constructing HTML Blocks.
            double mAnnuGross = 0,
                mAnnuDeduction = 0;
            // Reimbursement total for the first displayed column. It holds the monthly share when
            // annual figures are included and the full annual amount otherwise.
            double mAnnuReimbursment = 0;
            // Monthly and annual PT amounts from the slab calculation, reset for each PT column
            // handled.
            double mAmount = 0,
                mT_Amount = 0;

            // Data helpers are created only when their section is reached, each bound to the
            // company code held by the class.
            SalaryColumnDB objSalaryColumnDB = null;
            SalarySlipDB objSalarySlipDB = null;
            ColumnSetupDB objColumnSetupDB = null;
            SlabMastDB objSlabMastDB = null;
            SalaryProcessDB objSalaryProcessDB = null;
            ReimMasterManager objReimMasterManager = null;
            EmployeeReportWriterManager objEmployeeReportWriterManager = null;
            // First salary-process entry of the current employee, handed to calculateNewBasic
            // along with the structure below.
            DraroTro.BO.Salary.ListView.SalaryProcessEmployeeListView objSalaryProcessEmployee = null;
            // Minimal salary structure carrying basic, pay basis and day counts for the new-basic
            // calculation.
            SalaryStructure objSalaryStructure = null;
            FilterAndFields objFilters = null;

            // Distinct GradeId values of the listed employees, kept in order of first appearance.
            // This order becomes the order of the outer loop.
            List<Int32> distinctGradeList = null;

            // colList holds earning columns, bonusList deduction columns and daylist variable
            // columns. Each has one row per column and grade, so a column code repeats for every
            // grade that uses it.
            List<SalaryColumn> colList = null;
            List<SalaryColumn> bonusList = null;
            List<SalaryColumn> daylist = null;

            // Column setup rows that map fixed setup names to the company's column codes.
            List<ColumnSetup> objCTCSetup = null;

            // Named HTML blocks for the current employee, stored in CTCData for report type 1.
            List<MacroTemplate> empDataForTemaplate = null;

            // Starts as the employee detail fields and is later reassigned to the allowance pay
            // fields.
            List<PageField> objEmpFieldList = null;
            // EmpPay fields needed to recompute the basic: emp_code, basic, new_basic and
            // month_daily.
            List<PageField> objColumnFieldList = null;

            try
            {
                // Every local and the class fields used here are reset on each call. If a setup
                // name is absent from the column setup, its code stays empty instead of keeping a
                // value from an earlier call.
                errMsg = string.Empty;
                CTCData = null;
                ctcTabularText = null;
                tblEmpCTC = null;
                tblBondCTC = null;
                tblSlipCTC = null;

                sbMainHeader = new StringBuilder();

                mLab_Flag = 0;
                // Class field holding the resolved year-month used for PT slabs and
                // reimbursements.
                tempForMnthYr = 0;
                mState_Id = 0;

                mBasic = 0;
                mT_Basic = 0;
                mGross = 0;
                mT_Gross = 0;
                mDeduction = 0;
                mALL_T_Gross = 0;
                mALL_T_Deduction = 0;
                mALL_B_Deduction = 0;
                mALL_D_Deduction = 0;

                mAnnuGross = 0;
                mAnnuDeduction = 0;
                mAnnuReimbursment = 0;
                mAmount = 0;
                mT_Amount = 0;

                // Class fields holding the current employee's PF and ESIC flags; they are
                // overwritten per employee in the loop.
                pf_flag = 0;
                esic_flag = 0;

                // Class fields that receive the statutory column codes from the column setup
                // lookup. They stay empty when that lookup is skipped or finds no match.
                mPension_Contribution_Code = string.Empty;
                mPF_Contribution_Code = string.Empty;
                mESIC_Cont_Code = string.Empty;
                mT_PF_Contribution_Code = string.Empty;
                mT_Pension_Contribution_Code = String.Empty;

                mPF_Code = string.Empty;
                mEDLI_21_Code = string.Empty;
                mEDLI_22_Code = string.Empty;
                mAdmin_Charges_Code = string.Empty;
                mESIC_Code = string.Empty;
                mPT_Code = string.Empty;
                mVPF_Code = string.Empty;
                mT_PF_Code = string.Empty;
                mT_VPF_Code = string.Empty;

                // Class field with the current employee's gender, passed to the PT slab
                // calculation.
                mGender = string.Empty;

                objSalaryColumnDB = null;
                objSalarySlipDB = null;
                objColumnSetupDB = null;
                objSlabMastDB = null;
                objSalaryProcessDB = null;
                objReimMasterManager = null;
                objEmployeeReportWriterManager = null;
                objSalaryProcessEmployee = null;
                objSalaryStructure = null;
                objFilters = null;

                distinctGradeList = null;

                colList = null;
                bonusList = null;
                daylist = null;

                objCTCSetup = null;

                empDataForTemaplate = null;

                objEmpFieldList = null;
                objColumnFieldList = null;

                // When either version switch is on, PF, PT and ESIC are forced off. This drops
                // those statutory columns from the deduction and variable filters and from every
                // per-employee check. Because the column setup lookup is also skipped in this
                // case, the codes stay empty.
                if ((SpineDBHelper.SpinePayFilters.International_version || SpineDBHelper.SpinePayFilters.UAE_Version) && objEmployeeCTC != null)
                {
                    objEmployeeCTC.IncludePF = objEmployeeCTC.IncludePT = objEmployeeCTC.IncludeESIC = false;
                }

                // A month of 0 means no month was chosen, so today's year-month is used as a
                // yyyyMM integer (year Y and month M give Y*100+M). The original forMnthYr value
                // of 0 is still what the pay-data filters receive.
                if (objEmployeeCTC.forMnthYr == 0)
                {
                    tempForMnthYr = Convert.ToInt32(DateTime.Now.Date.ToString("yyyyMM"));
                }
                else
                {
                    tempForMnthYr = objEmployeeCTC.forMnthYr;
                }

                // Employee detail columns requested from the report writer. Their names also form
                // the skip list and the date list in the per-employee column loop.
                objEmpFieldList = new List<PageField>()
                {
                    new PageField { TabName = "empinfo",FieldName = "emp_code", DefaultCaption = "emp_code", FieldCaption = "emp_code"},
                    new PageField { TabName = "empinfo",FieldName = "emp_name", DefaultCaption = "emp_name", FieldCaption = "emp_name"},
                    new PageField { TabName = "empinfo",FieldName = "emp_t_code", DefaultCaption = "emp_t_code", FieldCaption = "emp_t_code"},
                    new PageField { TabName = "empinfo",FieldName = "do_birth", DefaultCaption = "do_birth", FieldCaption = "do_birth"},
                    new PageField { TabName = "empinfo",FieldName = "do_join", DefaultCaption = "do_join", FieldCaption = "do_join"},
                    new PageField { TabName = "empinfo",FieldName = "do_left", DefaultCaption = "do_left", FieldCaption = "do_left"},
                    new PageField { TabName = "empinfo",FieldName = "do_resign", DefaultCaption = "do_resign", FieldCaption = "do_resign"},
                    new PageField { TabName = "empinfo",FieldName = "gradeid", DefaultCaption = "gradeid", FieldCaption = "gradeid"},
                    new PageField { TabName = "empgrade",FieldName = "grade", DefaultCaption = "grade", FieldCaption = "grade"},
                    new PageField { TabName = "empgrade",FieldName = "wklyoff", DefaultCaption = "wklyoff", FieldCaption = "wklyoff"},
                    new PageField { TabName = "empbranch",FieldName = "branch", DefaultCaption = "branch", FieldCaption = "branch"},
                    new PageField { TabName = "empbranch",FieldName = "state_id", DefaultCaption = "state_id", FieldCaption = "state_id"},
                    new PageField { TabName = "empdept",FieldName = "dept", DefaultCaption = "dept", FieldCaption = "dept"},
                    new PageField { TabName = "DesigMaster",FieldName = "DesigName", DefaultCaption = "DesigName", FieldCaption = "DesigName"},
                    new PageField { TabName = "empinfo", FieldName = "pf_flag", DefaultCaption = "pf_flag",FieldCaption = "pf_flag"},
                    new PageField { TabName = "empinfo", FieldName = "esic_flag", DefaultCaption = "esic_flag",FieldCaption = "esic_flag"},
                    new PageField { TabName = "empinfo",FieldName = "sex", DefaultCaption = "sex", FieldCaption = "sex"},
                    new PageField { TabName = "empinfo",FieldName = "lab_flag", DefaultCaption = "lab_flag", FieldCaption = "lab_flag"}
                };

                // Loads the configured page fields for the same tabs and fields. Their
                // FieldCaption becomes the displayed label of each detail value.
                PageFieldManager objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
                List<string> TabsName = new List<string>() { "empinfo", "empgrade", "empbranch", "empdept", "DesigMaster" };
                List<string> FieldsName = new List<string>() { "emp_code", "emp_name", "emp_t_code", "do_birth", "do_join", "do_left", "do_resign", "gradeid", "grade", "branch", "state_id", "dept", "DesigName", "pf_flag", "esic_flag", "sex", "lab_flag" };
                // The tabular report adds division, unit, group, category and remarks, both to the
                // data request and to the caption lookup.
                if (objEmployeeCTC.CTCReportType == 2)
                {
                    objEmpFieldList.Add(new PageField { TabName = "DivisionMaster", FieldName = "DivisionName", DefaultCaption = "DivisionName", FieldCaption = "DivisionName" });
                    objEmpFieldList.Add(new PageField { TabName = "EmpUnit", FieldName = "UnitName", DefaultCaption = "UnitName", FieldCaption = "UnitName" });
                    objEmpFieldList.Add(new PageField { TabName = "EmpGroup", FieldName = "GroupName", DefaultCaption = "GroupName", FieldCaption = "GroupName" });
                    objEmpFieldList.Add(new PageField { TabName = "EmpCategory", FieldName = "CategoryName", DefaultCaption = "CategoryName", FieldCaption = "CategoryName" });
                    objEmpFieldList.Add(new PageField { TabName = "empinfo", FieldName = "Remarks", DefaultCaption = "Remarks", FieldCaption = "Remarks" });
                    TabsName.AddRange(new List<string> { "DivisionMaster", "EmpUnit", "EmpGroup", "EmpCategory" });
                    FieldsName.AddRange(new List<string> { "DivisionName", "UnitName", "GroupName", "CategoryName", "Remarks" });
                }
                // A data column with no matching page field here is silently left out of the
                // employee details.
                var tmpEmpPageFields = objPageFieldManager.GetList(TabsName, FieldsName, false, false);

                // emp_code is included so each row of the pay table can be matched to its
                // employee.
                objColumnFieldList = new List<PageField>() { 
                    new PageField {TabName = "empinfo",FieldName = "emp_code", DefaultCaption = "emp_code", FieldCaption = "emp_code"},
                    new PageField {TabName = "EmpPay",FieldName = "basic", DefaultCaption = "basic", FieldCaption = "basic"},
                    new PageField {TabName = "EmpPay",FieldName = "new_basic", DefaultCaption = "new_basic", FieldCaption = "new_basic"},
                    new PageField {TabName = "EmpPay",FieldName = "month_daily", DefaultCaption = "month_daily", FieldCaption = "month_daily"}
                };

                // The first data pass uses only the standard filters and the detail field list,
                // giving one row per employee.
                objFilters = new FilterAndFields();
                objFilters.PageFieldList = objEmpFieldList;
                objFilters.Filters = objStandardFilters;
                objEmployeeReportWriterManager = new EmployeeReportWriterManager(objSpineUserIdentity);
                tblEmpCTC = objEmployeeReportWriterManager.GetDataForReport(objFilters);

                if (tblEmpCTC != null)
                {
                    // Moves emp_t_code to the front so it is the first detail value visited when
                    // an employee's details are gathered.
                    tblEmpCTC.Columns["emp_t_code"].SetOrdinal(0);
                    objColumnSetupDB = new ColumnSetupDB(mCompanyCode);

                    // Statutory codes are looked up only for the domestic payroll; otherwise every
                    // statutory code stays empty.
                    if (!SpinePayFilters.International_version && !SpinePayFilters.UAE_Version)
                    {
                        // Fourteen fixed setup names are requested. Each name matched below stores
                        // its col_code into a class field.
                        objCTCSetup = objColumnSetupDB.GetList(new List<string>() { "P.F Contribution", "Pension_Cont.", "E.S.I.C E_Cont.", "PROV.FUND", "EDLI #21", "EDLI #22", "Admin.Charges", "E.S.I.C", "P.Tax", "VPF", "T_PROV.FUND", "T_VPF", "T_P.F Contribution", "T_Pension_Cont." }, false);
                        if (objCTCSetup != null)
                        {
                            foreach (var objColumnSetup in objCTCSetup)
                            {
                                // The names are compared exactly. If a name appears on two rows,
                                // the later row's code wins.
                                if (objColumnSetup.SetupName == "P.F Contribution")
                                {
                                    mPF_Contribution_Code = objColumnSetup.col_code;
                                }
                                else if (objColumnSetup.SetupName == "Pension_Cont.")
                                {
                                    mPension_Contribution_Code = objColumnSetup.col_code;
                                }
                                else if (objColumnSetup.SetupName == "E.S.I.C E_Cont.")
                                {
                                    mESIC_Cont_Code = objColumnSetup.col_code;
                                }
                                else if (objColumnSetup.SetupName == "PROV.FUND")
                                {
                                    mPF_Code = objColumnSetup.col_code;
                                }
                                else if (objColumnSetup.SetupName == "EDLI #21")
                                {
                                    mEDLI_21_Code = objColumnSetup.col_code;
                                }
                                else if (objColumnSetup.SetupName == "EDLI #22")
                                {
                                    mEDLI_22_Code = objColumnSetup.col_code;
                                }
                                else if (objColumnSetup.SetupName == "Admin.Charges")
                                {
                                    mAdmin_Charges_Code = objColumnSetup.col_code;
                                }
                                else if (objColumnSetup.SetupName == "E.S.I.C")
                                {
                                    mESIC_Code = objColumnSetup.col_code;
                                }
                                else if (objColumnSetup.SetupName == "P.Tax")
                                {
                                    mPT_Code = objColumnSetup.col_code;
                                }
                                else if (objColumnSetup.SetupName == "VPF")
                                {
                                    mVPF_Code = objColumnSetup.col_code;
                                }
                                else if (objColumnSetup.SetupName == "T_PROV.FUND")
                                {
                                    mT_PF_Code = objColumnSetup.col_code;
                                }
                                else if (objColumnSetup.SetupName == "T_VPF")
                                {
                                    mT_VPF_Code = objColumnSetup.col_code;
                                }
                                else if (objColumnSetup.SetupName == "T_P.F Contribution")
                                {
                                    mT_PF_Contribution_Code = objColumnSetup.col_code;
                                }
                                else if (objColumnSetup.SetupName == "T_Pension_Cont.")
                                {
                                    mT_Pension_Contribution_Code = objColumnSetup.col_code;
                                }
                            }
                        }
                        else
                        {
                            // A null setup list ends the call with the helper's message, returning
                            // CTCData, which is still null here, whatever the report type.
                            errMsg = objColumnSetupDB.errMsg;
                            return CTCData;
                        }
                    }

                    objReimMasterManager = new ReimMasterManager(objSpineUserIdentity);
                    objSlabMastDB = new SlabMastDB(mCompanyCode);

                    // GradeId is converted with Convert.ToInt32, so a DBNull grade throws, and the
                    // catch then returns a null report.
                    distinctGradeList = (from DataRow x in tblEmpCTC.AsEnumerable()
                                         select Convert.ToInt32(x["GradeId"])).Distinct().ToList();

                    if (distinctGradeList != null)
                    {
                        // The criteria lists below mix column types, attachment kinds and payslip
                        // flags as plain objects. They are passed to the column lookup together
                        // with the grade list.
                        objSalaryColumnDB = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);
                        List<Object> paramCol = new List<Object>();
                        paramCol.Add(SalaryColumn.SalaryColumnType.Earnings);
                        paramCol.Add(SalaryColumn.SalaryColumnType.Benefit_Wise_EDPS);
                        paramCol.Add(SalaryColumn.SalaryColumnType.Benefit_Wise_EDPN);
                        paramCol.Add(SalaryColumn.SalaryColumnType.Deductions);
                        paramCol.Add(SalaryColumn.SalaryColumnType.Loan);
                        paramCol.Add(SalaryColumn.SalaryColumnType.Variables);
                        paramCol.Add(SalaryColumn.SalaryColumnType.Manual_Fixed_Entry);

                        // One-time columns drop out only when a specific month is given and
                        // AvoidPayTimeData is set; otherwise they are included.
                        if (objEmployeeCTC.forMnthYr == 0 || !objEmployeeCTC.AvoidPayTimeData)
                        {
                            paramCol.Add(SalaryColumn.SalaryColumnType.One_Time);
                        }
                        // Flag "1" keeps payslip-printed columns and "0" keeps the others. Any
                        // other value, including null, adds no payslip criterion.
                        if (objEmployeeCTC.PrintInPayslipFlag == "1")
                        {
                            paramCol.Add(SalaryColumn.PrintInPayslip.Yes);
                        }
                        else if (objEmployeeCTC.PrintInPayslipFlag == "0")
                        {
                            paramCol.Add(SalaryColumn.PrintInPayslip.No);
                        }

                        // The deduction criteria repeat the earning types and add Bonus and
                        // Leave_Encashment attachments, with the same one-time and payslip rules.
                        List<Object> paramBonus = new List<Object>();
                        paramBonus.Add(SalaryColumn.SalaryColumnType.Earnings);
                        paramBonus.Add(SalaryColumn.SalaryColumnType.Benefit_Wise_EDPS);
                        paramBonus.Add(SalaryColumn.SalaryColumnType.Benefit_Wise_EDPN);
                        paramBonus.Add(SalaryColumn.SalaryColumnType.Deductions);
                        paramBonus.Add(SalaryColumn.SalaryColumnType.Loan);
                        
                        if (objEmployeeCTC.forMnthYr == 0 || !objEmployeeCTC.AvoidPayTimeData)
                        {
                            paramBonus.Add(SalaryColumn.SalaryColumnType.One_Time);
                        }
                        paramBonus.Add(SalaryColumn.AttachAs.Bonus);
                        paramBonus.Add(SalaryColumn.AttachAs.Leave_Encashment);

                        if (objEmployeeCTC.PrintInPayslipFlag == "1")
                        {
                            paramBonus.Add(SalaryColumn.PrintInPayslip.Yes);
                        }
                        else if (objEmployeeCTC.PrintInPayslipFlag == "0")
                        {
                            paramBonus.Add(SalaryColumn.PrintInPayslip.No);
                        }

                        // Variables are requested with no type criteria. They are narrowed
                        // afterwards by contribution codes and company attachment.
                        List<Object> paramDays = new List<Object>();

                        List<GradeWiseSalaryColumn> gradeWiseSalaryColumn = new List<GradeWiseSalaryColumn>();
                        // Created before any employee is processed so every employee can be added
                        // under its code.
                        CTCData = new Dictionary<string, List<MacroTemplate>>();

                        objSalarySlipDB = new SalarySlipDB(mCompanyCode);
                        objSalaryProcessDB = new SalaryProcessDB(mCompanyCode);

                        // The merged lists start empty, so the field and header builders still
                        // receive a list when a column fetch returns null.
                        List<SalaryColumn> objAllAllowance = new List<SalaryColumn>();
                        List<SalaryColumn> objAllDeductions = new List<SalaryColumn>();
                        List<SalaryColumn> objAllDays = new List<SalaryColumn>();

                        // Earning columns for all listed grades, one row per column per grade.
                        colList = objSalaryColumnDB.GetList<Object>(null, null, distinctGradeList, 0, paramCol, "a");
                        if (colList != null)
                        {
                            // Columns excluded from CTC are dropped and the rest ordered by
                            // PrintOrder. Grouping below keeps the first row per code, and the
                            // employee loop shows allowances in this order.
                            colList = (from x in colList where x.IsExclCTC == 0 orderby x.PrintOrder select x).ToList();
                            var tmpColList = (from x in colList
                                              select new { col_code = x.col_code, col_name = x.col_name, IsExclCTC = x.IsExclCTC, PrintOrder = x.PrintOrder, objGrade = x.objGrade }).ToList();
                            // GroupBy keeps groups in first-appearance order, so the merged list
                            // stays in print order with one entry per col_code across grades.
                            var groupedColList = (from x in tmpColList
                                                  group x by x.col_code into grpx
                                                  select grpx.FirstOrDefault()).ToList();

                            // One SalaryColumn per code, carrying only code, name, exclusion flag,
                            // print order and grade. It feeds the field list and headers, not the
                            // amounts.
                            objAllAllowance = groupedColList.Select(x => new SalaryColumn()
                            {
                                col_code = x.col_code,
                                col_name = x.col_name,
                                IsExclCTC = x.IsExclCTC,
                                PrintOrder = x.PrintOrder,
                                objGrade = x.objGrade
                            }).ToList().Distinct().ToList();
                        }

                        // Deduction-side columns for all listed grades, fetched with the deduction
                        // criteria.
                        bonusList = objSalaryColumnDB.GetList<Object>(null, null, distinctGradeList, 0, paramBonus, "d");
                        if (bonusList != null)
                        {
                            // Loan-interest columns and columns excluded from CTC are removed
                            // before the statutory filter.
                            bonusList = (from x in bonusList where x.LoanInt == 0 && x.IsExclCTC == 0 orderby x.PrintOrder select x).ToList();
                            // Any column whose code matches none of the six statutory codes is
                            // kept. PF, VPF and their T_ variants survive only with IncludePF,
                            // ESIC only with IncludeESIC, and PT only with IncludePT. For example,
                            // with IncludePF off, every PF-family column disappears from headers
                            // and amounts.
                            bonusList = (from x in bonusList
                                         where (x.col_code == mPF_Code && objEmployeeCTC.IncludePF) ||
                                         (x.col_code == mT_PF_Code && objEmployeeCTC.IncludePF) ||
                                         (x.col_code == mT_VPF_Code && objEmployeeCTC.IncludePF) ||
                                         (x.col_code == mVPF_Code && objEmployeeCTC.IncludePF) ||
                                         (x.col_code == mESIC_Code && objEmployeeCTC.IncludeESIC) ||
                                         (x.col_code == mESIC_Code || x.col_code == mPT_Code || x.col_code == mPF_Code || x.col_code == mVPF_Code || x.col_code == mT_VPF_Code || x.col_code == mT_PF_Code) == false ||
                                         (x.col_code == mPT_Code && objEmployeeCTC.IncludePT)
                                         select x).ToList();

                            // The same per-code merge as for allowances, giving one deduction
                            // header entry per code in print order.
                            var tmpSalaryList = (from x in bonusList
                                                 select new { col_code = x.col_code, col_name = x.col_name, IsExclCTC = x.IsExclCTC, PrintOrder = x.PrintOrder, objGrade = x.objGrade }).ToList();
                            var groupedSalaryList = (from x in tmpSalaryList
                                                     group x by x.col_code into grpx
                                                     select grpx.FirstOrDefault()).ToList();

                            objAllDeductions = groupedSalaryList.Select(x => new SalaryColumn()
                            {
                                col_code = x.col_code,
                                col_name = x.col_name,
                                IsExclCTC = x.IsExclCTC,
                                PrintOrder = x.PrintOrder,
                                objGrade = x.objGrade
                            }).ToList().Distinct().ToList();
                        }

                        // Variable columns for all listed grades; the empty criteria list means no
                        // type narrowing at fetch time.
                        daylist = objSalaryColumnDB.GetList<Object>(null, null, distinctGradeList, 0, paramDays, "v");
                        if (daylist != null)
                        {
                            daylist = (from x in daylist where x.IsExclCTC == 0 orderby x.PrintOrder select x).ToList();
                            // A variable survives only if it is one of the five contribution codes
                            // with its include flag on, or if it is attached to the company. For
                            // example, an employer PF contribution needs IncludePF, while a
                            // company-attached column stays regardless of the flags.
                            daylist = (from c in daylist
                                       where (c.col_code == mPension_Contribution_Code && objEmployeeCTC.IncludePF) ||
                                       (c.col_code == mPF_Contribution_Code && objEmployeeCTC.IncludePF) ||
                                       (c.col_code == mESIC_Cont_Code && objEmployeeCTC.IncludeESIC) ||
                                       (c.col_code == mT_PF_Contribution_Code && objEmployeeCTC.IncludePF) ||
                                       (c.col_code == mT_Pension_Contribution_Code && objEmployeeCTC.IncludePF) ||
                                       c.loan_part == SalaryColumn.AttachAs.Company

                                       select c).ToList();

                            // loan_part is carried into the merged list because variable amounts
                            // are scaled differently for company-attached columns.
                            var tmpDayList = (from x in daylist
                                              select new { col_code = x.col_code, col_name = x.col_name, IsExclCTC = x.IsExclCTC, PrintOrder = x.PrintOrder, objGrade = x.objGrade, loanpart = x.loan_part }).ToList();
                            var groupedDayList = (from x in tmpDayList
                                                  group x by x.col_code into grpx
                                                  select grpx.FirstOrDefault()).ToList();

                            objAllDays = groupedDayList.Select(x => new SalaryColumn()
                            {
                                col_code = x.col_code,
                                col_name = x.col_name,
                                IsExclCTC = x.IsExclCTC,
                                PrintOrder = x.PrintOrder,
                                objGrade = x.objGrade,
                                loan_part = x.loanpart
                            }).ToList().Distinct().ToList();
                        }

                        // Builds EmpPay field lists from the merged columns. objEmpFieldList is
                        // reassigned here, so from this point it holds the allowance fields rather
                        // than the employee details.
                        objEmpFieldList = objSalarySlipDB.GetColumnMastFields(objAllAllowance, true, "EmpPay");
                        var objDedFieldList = objSalarySlipDB.GetColumnMastFields(objAllDeductions, true, "EmpPay");
                        var objDayFieldList = objSalarySlipDB.GetColumnMastFields(objAllDays, true, "EmpPay");

                        // Get employee pay, ctc, salary deductions , reimbursement 
                        objFilters = new FilterAndFields();
                        // The pay tables are filtered on forMnthYr as given, which may be 0.
                        // Reimbursements and PT use the resolved tempForMnthYr instead.
                        objFilters.ReportFilters = new SpinePayCommon.BO.ReportFilters()
                        {
                            fromMnth_year = objEmployeeCTC.forMnthYr,
                            toMnth_year = objEmployeeCTC.forMnthYr
                        };
                        objFilters.Filters = objStandardFilters;
                        tblSlipCTC = null;
                        objFilters.PageFieldList = objColumnFieldList;
                        // The same filter object is reused four times, changing only the field
                        // list, so each table has one row per employee with that section's
                        // columns.
                        tblSlipCTC = objSalaryStructureDB.GetList(objFilters);

                        objFilters.PageFieldList = objEmpFieldList;
                        // Allowance amounts per employee, one column per allowance col_code.
                        var tblCTCData = objSalaryStructureDB.GetList(objFilters);

                        objFilters.PageFieldList = objDedFieldList;
                        // Deduction amounts per employee, one column per deduction col_code.
                        var tbldedCTC = objSalaryStructureDB.GetList(objFilters);

                        objFilters.PageFieldList = objDayFieldList;
                        // Variable amounts per employee, one column per variable col_code.
                        var tblDaysCTC = objSalaryStructureDB.GetList(objFilters);

                        // Mirrors the payslip criterion for the reimbursement lookup and stays
                        // null for any flag value other than "1" or "0".
                        SalaryColumn.PrintInPayslip? printInPayslip = null;

                        if (objEmployeeCTC.PrintInPayslipFlag == "1")
                        {
                            printInPayslip = SalaryColumn.PrintInPayslip.Yes;
                        }
                        else if (objEmployeeCTC.PrintInPayslipFlag == "0")
                        {
                            printInPayslip = SalaryColumn.PrintInPayslip.No;
                        }
                        // Reimbursement amounts for the listed grades at the resolved month.
                        tblBondCTC = objReimMasterManager.GetEmpCTCReimAmt(distinctGradeList, tempForMnthYr, printInPayslip);
                        // The header builder gets a copy, so nothing it does to that table reaches
                        // tblBondCTC, which is read per employee below.
                        DataTable objReimburesmentHeaders = tblBondCTC.Copy();
                        // Receives the main builder, every section's columns, field lists and
                        // tables, and the reimbursement copy. It returns header field lists that
                        // are looked up below by section key.
                        var PageFields = SetTabularFormatHeaderNew(objEmployeeCTC, tblEmpCTC, sbMainHeader, tmpEmpPageFields, objAllAllowance, objEmpFieldList, tblCTCData, objAllDeductions, objDedFieldList, tbldedCTC, objAllDays, objDayFieldList, tblDaysCTC, objReimburesmentHeaders);

                        List<PageField> allowanceHeaders = new List<PageField>();
                        List<PageField> deductionHeaders = new List<PageField>();
                        List<PageField> variableHeaders = new List<PageField>();
                        List<PageField> reimbursmentHeaders = new List<PageField>();

                        // A missing key yields a default pair with a null Value, so that section's
                        // header list becomes null and its tabular body call is skipped. An empty
                        // result leaves all four as empty, non-null lists.
                        if (PageFields.Count > 0)
                        {
                            allowanceHeaders = PageFields.FirstOrDefault(x => x.Key == "allowance").Value;
                            deductionHeaders = PageFields.FirstOrDefault(x => x.Key == "deduction").Value;
                            variableHeaders = PageFields.FirstOrDefault(x => x.Key == "variable").Value;
                            reimbursmentHeaders = PageFields.FirstOrDefault(x => x.Key == "reimbursement").Value;
                        }

                        // Field lists passed to SetTabularBody with each section's headers;
                        // reimbursements get none.
                        var allowanceData = objEmpFieldList;
                        var deductionData = objDedFieldList;
                        var variableData = objDayFieldList;
                        var mWeeklyOff = string.Empty;
                        var mPayBasis = string.Empty;
                        StringBuilder sbTotalHeaders = null;

                        // Running sums across all employees of all grades, keyed by col_code, by
                        // col_name for reimbursements, or by section name. It feeds the totals
                        // row.
                        Dictionary<string, double> totalDataDict = new Dictionary<string, double>();

                        // Employees are processed grade by grade so each one sees only its own
                        // grade's columns.
                        foreach (var GradeId in distinctGradeList)
                        {
                            // Employee codes of this grade in table row order. A code that occurs
                            // on two rows is visited twice.
                            var distinctEmpCode = (from DataRow x in tblEmpCTC.AsEnumerable() where Convert.ToInt32(x["GradeId"]) == GradeId select Convert.ToInt32(x["emp_code"])).ToList();

                            // Per-grade column subsets. Filtering on objGrade.GradeId keeps one
                            // grade's columns, amounts or rounding out of another grade's
                            // employees.
                            var colList1 = colList == null ? null : colList.Where(x => x.objGrade.GradeId == GradeId).ToList();
                            var bonusList1 = bonusList == null ? null : bonusList.Where(x => x.objGrade.GradeId == GradeId).ToList();
                            var daylist1 = daylist == null ? null : daylist.Where(x => x.objGrade.GradeId == GradeId).ToList();


                            if (distinctEmpCode != null)
                            {
                                objFilters = new FilterAndFields();
                                objFilters.ReportFilters = new SpinePayCommon.BO.ReportFilters()
                                {
                                    fromMnth_year = objEmployeeCTC.forMnthYr,
                                    toMnth_year = objEmployeeCTC.forMnthYr
                                };
                                objFilters.Filters = objStandardFilters;

                                //loop for each employee 
                                foreach (var empcode in distinctEmpCode)
                                {
                                    // Every per-employee figure is reset here. The gross formulas
                                    // read mALL_T_Gross and mALL_T_Deduction before those are
                                    // filled for this employee, so they must start at zero.
                                    mBasic = 0;
                                    mGross = 0;
                                    mT_Gross = 0;
                                    mDeduction = 0;
                                    mAnnuDeduction = 0;
                                    mAnnuReimbursment = 0;
                                    mT_Basic = 0;
                                    mAnnuGross = 0;
                                    mALL_T_Gross = 0;
                                    mALL_B_Deduction = 0;
                                    mALL_D_Deduction = 0;
                                    mALL_T_Deduction = 0;
                                    mAmount = 0;
                                    mLab_Flag = 0;
                                    pf_flag = 0;
                                    esic_flag = 0;
                                    mWeeklyOff = string.Empty;
                                    mPayBasis = string.Empty;

                                    // A new list per employee, because each list is stored by
                                    // reference in CTCData.
                                    empDataForTemaplate = new List<MacroTemplate>();

                                    // key_values is shared by every section: it is filled, handed
                                    // to SetTabularBody, then cleared before the next section.
                                    Dictionary<String, String> key_values = new Dictionary<String, String>();

                                    if (tblEmpCTC != null)
                                    {
                                        // First row for this employee. Detail values come from
                                        // this row only.
                                        var tblDataRow = (from DataRow x in tblEmpCTC.AsEnumerable()
                                                          where Convert.ToInt32(x["emp_code"]) == empcode
                                                          select x).FirstOrDefault();

                                        Dictionary<string, string> mEmpData = new Dictionary<string, string>();

                                        // These flags use Convert.ToInt32, so a DBNull in any of
                                        // them throws and the catch turns the whole report into
                                        // null.
                                        mLab_Flag = Convert.ToInt32(tblDataRow["lab_flag"]);
                                        pf_flag = Convert.ToInt32(tblDataRow["pf_flag"]);
                                        esic_flag = Convert.ToInt32(tblDataRow["esic_flag"]);
                                        mGender = Convert.ToString(tblDataRow["sex"]);

                                        // Conversion.Val reads only the leading number, so an
                                        // empty or non-numeric state id becomes 0 instead of
                                        // throwing.
                                        mState_Id = Convert.ToInt32(Conversion.Val(Convert.ToString(tblDataRow["state_id"])));
                                        mWeeklyOff = Convert.ToString(tblDataRow["wklyoff"]);

                                        // Column order here is the display order of the details,
                                        // starting with emp_t_code.
                                        foreach (DataColumn column in tblEmpCTC.Columns)
                                        {
                                            // Keys, flags and lookup-only columns are never shown.
                                            // Leaving and resignation dates are shown only when
                                            // their print flags are set.
                                            if (column.ColumnName.ToLower() == "emp_code" || column.ColumnName.ToLower() == "gradeid" || column.ColumnName.ToLower() == "pf_flag" || column.ColumnName.ToLower() == "esic_flag" || column.ColumnName.ToLower() == "sex"
                                                    || column.ColumnName.ToLower() == "lab_flag" || column.ColumnName.ToLower() == "state_id" || column.ColumnName.ToLower() == "wklyoff" || (!objEmployeeCTC.PrintLeftDate && column.ColumnName.ToLower() == "do_left") || (!objEmployeeCTC.PrintResigDate && column.ColumnName.ToLower() == "do_resign"))
                                                continue;
                                            // Captions are matched case-insensitively on the field
                                            // name.
                                            var mPageField = tmpEmpPageFields.Where(a => a.FieldName.ToLower() == column.ColumnName.ToLower()).FirstOrDefault();
                                            // Date fields are printed as dd-MMM-yyyy, for example
                                            // 05-Jun-2024. A DBNull or empty date is printed as
                                            // an empty value.
                                            if (column.ColumnName.ToLower() == "do_birth" || column.ColumnName.ToLower() == "do_join" || column.ColumnName.ToLower() == "do_resign" || column.ColumnName.ToLower() == "do_left")
                                            {
                                                // mEmpData is keyed by caption, so two columns
                                                // sharing a caption make Add throw.
                                                if (mPageField != null)
                                                    mEmpData.Add(mPageField?.FieldCaption, string.IsNullOrWhiteSpace(Convert.ToString(tblDataRow[column])) ? string.Empty : Convert.ToDateTime(tblDataRow[column]).ToString("dd-MMM-yyyy"));
                                            }
                                            else
                                            {
                                                if (mPageField != null)
                                                    mEmpData.Add(mPageField?.FieldCaption, Convert.ToString(tblDataRow[column]));
                                            }
                                        }
                                        // key_values now refers to mEmpData itself, so the next
                                        // Clear also empties mEmpData; the type 1 details block is
                                        // built before that.
                                        key_values = mEmpData;
                                        if (objEmployeeCTC.CTCReportType == 1)
                                        {
                                            // The details block has no heading and no annual
                                            // column. emp_t_code and emp_code are exposed
                                            // separately for template macros.
                                            empDataForTemaplate.Add(new MacroTemplate { MacroName = "emp_details", MacroValue = BuildCTC_HTMLBlock(string.Empty, mEmpData, "", false, null) });
                                            empDataForTemaplate.Add(new MacroTemplate { MacroName = "emp_t_code", MacroValue = Convert.ToString(tblDataRow["emp_t_code"]) });
                                            empDataForTemaplate.Add(new MacroTemplate { MacroName = "emp_code", MacroValue = Convert.ToString(tblDataRow["emp_code"]) });
                                        }
                                    }

                                    // Opens this employee's table row and writes the detail cells
                                    // through the @@emp_details template.
                                    if (objEmployeeCTC.MacroTemplates != null && objEmployeeCTC.CTCReportType == 2)
                                    {
                                        BuildCTC_HTMLTabularBlock("tr", false, sbMainHeader, null, null, false, null);
                                        SetTabularBody(objEmployeeCTC.MacroTemplates, "@@emp_details", "tr", false, sbMainHeader, null, null, key_values, false);
                                        // Stores the number of detail values of the first employee
                                        // processed, once; later employees do not change it.
                                        if (!totalDataDict.ContainsKey("emp_details"))
                                        {
                                            totalDataDict.Add("emp_details", key_values.Keys.Count);
                                        }
                                    }

                                    // Clears the details before the allowance section reuses
                                    // key_values.
                                    key_values.Clear();

                                    #region Employee Allowance Details
                                    // The allowance section runs if either the pay-basis table or
                                    // the allowance table was returned.
                                    if (tblCTCData != null || tblSlipCTC != null)
                                    {
                                        Dictionary<String, String> mAmtColumnDic = new Dictionary<String, String>();
                                        Dictionary<String, String> mAmtColumnDicAnnu = new Dictionary<String, String>();

                                        if (tblSlipCTC != null)
                                        {
                                            var tblDataRow2 = (from DataRow x in tblSlipCTC.AsEnumerable()
                                                               where Convert.ToInt32(x["emp_code"]) == empcode
                                                               select x).FirstOrDefault();
                                            if (tblDataRow2 != null)
                                            {
                                                // Pay basis of the employee, compared below against
                                                // "D" and "M".
                                                mPayBasis = Convert.ToString(tblDataRow2["month_daily"]);
                                                // First salary-process entry for this employee,
                                                // which may be null if none exists.
                                                objSalaryProcessEmployee = objSalaryProcessDB.SalaryProcessEmployeeList(null, 0, empcode, "emppay", false).FirstOrDefault();
                                                objSalaryStructure = new SalaryStructure();
                                                // Daily pay sets both total and present days to 26
                                                // and monthly pay sets both to 1, so the structure
                                                // always describes a fully attended period. Any
                                                // other basis leaves the structure's default day
                                                // counts.
                                                if (mPayBasis == "D")
                                                {
                                                    objSalaryStructure.tot_day = 26;
                                                    objSalaryStructure.day_present = 26;
                                                }
                                                else if (mPayBasis == "M")
                                                {
                                                    objSalaryStructure.tot_day = 1;
                                                    objSalaryStructure.day_present = 1;
                                                }
                                                // Conversion.Val turns a DBNull or non-numeric basic
                                                // into 0.
                                                objSalaryStructure.basic = Conversion.Val(tblDataRow2["basic"]);
                                                objSalaryStructure.month_daily = mPayBasis;
                                                // calculateNewBasic gives the monthly new basic, and
                                                // the annual figure is twelve times it; for example,
                                                // 15000 gives 180000.
                                                mBasic = calculateNewBasic(objSalaryProcessEmployee, objSalaryStructure, mWeeklyOff, true, null, false);
                                                mT_Basic = mBasic * 12;
                                                // A basic of zero or less is neither shown nor
                                                // totalled, yet it still enters the gross below.
                                                if (mBasic > 0)
                                                {
                                                    mAmtColumnDic.Add("New Basic", String.Format("{0:0.00}", mBasic));
                                                    mAmtColumnDicAnnu.Add("New Basic", String.Format("{0:0.00}", mT_Basic));

                                                    key_values.Add("new_basic", String.Format("{0:0.00}", mBasic));
                                                    if (totalDataDict.ContainsKey("new_basic"))
                                                    {
                                                        totalDataDict["new_basic"] += mBasic;
                                                    }
                                                    else
                                                    {
                                                        totalDataDict.Add("new_basic", mBasic);
                                                    }
                                                }
                                            }
                                        }

                                        // The allowance table supplies every other earning amount
                                        // for this employee.
                                        if (tblCTCData != null)
                                        {
                                            var tblDataRow1 = (from DataRow x in tblCTCData.AsEnumerable()
                                                               where Convert.ToInt32(x["emp_code"]) == empcode
                                                               select x).FirstOrDefault();
                                            if (tblDataRow1 != null)
                                            {
                                                // Columns of this employee's grade only, in print
                                                // order.
                                                foreach (SalaryColumn allowance in colList1)
                                                {
                                                    // check wheter Earning column is present in the table
                                                    if (tblDataRow1.Table.Columns.Contains(allowance.col_code))
                                                    {
                                                        // Only positive amounts count. A DBNull or empty
                                                        // cell reads as 0 and is skipped.
                                                        if (Conversion.Val(Convert.ToString(tblDataRow1[allowance.col_code])) > 0)
                                                        {
                                                            // Entries are keyed by display name, so a later
                                                            // column with the same name is skipped entirely and
                                                            // is not added to gross.
                                                            if (!mAmtColumnDic.ContainsKey(allowance.col_name))
                                                            {
                                                                // Columns with a rounding mode other than None are
                                                                // rounded away from zero; for example, 1234.5
                                                                // becomes 1235.00.
                                                                mAmtColumnDic.Add(allowance.col_name, String.Format("{0:0.00}", allowance.round_to == SalaryColumn.RoundOff.None ? Conversion.Val(Convert.ToString(tblDataRow1[allowance.col_code])) : Math.Round(Conversion.Val(Convert.ToString(tblDataRow1[allowance.col_code])), MidpointRounding.AwayFromZero)));
                                                                // The annual figure is rounded after multiplying.
                                                                // For example, 1000.45 shows 1000.00 monthly but
                                                                // 12005.00 annually rather than 12000.00.
                                                                mAmtColumnDicAnnu.Add(allowance.col_name, String.Format("{0:0.00}", allowance.round_to == SalaryColumn.RoundOff.None ? Conversion.Val(Convert.ToString(tblDataRow1[allowance.col_code])) * 12 : Math.Round(Conversion.Val(Convert.ToString(tblDataRow1[allowance.col_code])) * 12, MidpointRounding.AwayFromZero)));

                                                                mGross = mGross + (allowance.round_to == SalaryColumn.RoundOff.None ? Conversion.Val(Convert.ToString(tblDataRow1[allowance.col_code])) : Math.Round(Conversion.Val(Convert.ToString(tblDataRow1[allowance.col_code])), MidpointRounding.AwayFromZero));
                                                                mAnnuGross = mAnnuGross + (allowance.round_to == SalaryColumn.RoundOff.None ? Conversion.Val(Convert.ToString(tblDataRow1[allowance.col_code])) * 12 : Math.Round(Conversion.Val(Convert.ToString(tblDataRow1[allowance.col_code])) * 12, MidpointRounding.AwayFromZero));

                                                                // Tabular cells are keyed by col_code. The totals
                                                                // add back the two-decimal string, so they sum
                                                                // exactly what is displayed.
                                                                key_values.Add(allowance.col_code, String.Format("{0:0.00}", allowance.round_to == SalaryColumn.RoundOff.None ? Conversion.Val(Convert.ToString(tblDataRow1[allowance.col_code])) : Math.Round(Conversion.Val(Convert.ToString(tblDataRow1[allowance.col_code])), MidpointRounding.AwayFromZero)));
                                                                if (totalDataDict.ContainsKey(allowance.col_code))
                                                                {
                                                                    totalDataDict[allowance.col_code] += Double.Parse(key_values[allowance.col_code]);
                                                                }
                                                                else
                                                                {
                                                                    totalDataDict.Add(allowance.col_code, Double.Parse(key_values[allowance.col_code]));
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // For report type 1 the allowance block shows the annual
                                        // column only when IncludeAnnually is set.
                                        if (objEmployeeCTC.CTCReportType == 1)
                                        {
                                            empDataForTemaplate.Add(new MacroTemplate { MacroName = "allowance", MacroValue = BuildCTC_HTMLBlock("Allowances", mAmtColumnDic, "", objEmployeeCTC.IncludeAnnually, mAmtColumnDicAnnu) });
                                        }
                                    }

                                    // Writes this employee's allowance cells against the allowance
                                    // headers; a null header list skips it.
                                    if (objEmployeeCTC.MacroTemplates != null && objEmployeeCTC.CTCReportType == 2)
                                    {
                                        if (allowanceHeaders != null)
                                        {
                                            SetTabularBody(objEmployeeCTC.MacroTemplates, "@@allowance", "tr", false, sbMainHeader, allowanceHeaders, allowanceData, key_values, true);
                                        }
                                    }
                                    #endregion

                                    // mALL_T_Gross is still zero here, so monthly gross is new
                                    // basic plus allowances; for example, 15000 + 5000 = 20000.
                                    mT_Gross = mBasic + mGross + mALL_T_Gross;
                                    // Annual gross is built from the separately rounded annual
                                    // figures. mALL_T_Deduction is still zero because
                                    // reimbursements come later, so 180000 + 60000 = 240000.
                                    mALL_T_Gross = mT_Basic + mAnnuGross + mALL_T_Deduction;
                                    Dictionary<String, String> mGrossColumnDic1 = new Dictionary<String, String>();
                                    Dictionary<String, String> mGrossColumnDic2 = new Dictionary<String, String>();

                                    // Only the monthly gross goes to the tabular report; the
                                    // annual gross appears only in the type 1 block.
                                    mGrossColumnDic1.Add("TOTAL GROSS", String.Format("{0:0.00}", mT_Gross));
                                    mGrossColumnDic2.Add("TOTAL GROSS", String.Format("{0:0.00}", mALL_T_Gross));

                                    // The non-type-1 branch here does not test MacroTemplates,
                                    // unlike the section bodies.
                                    if (objEmployeeCTC.CTCReportType == 1)
                                    {
                                        empDataForTemaplate.Add(new MacroTemplate { MacroName = "total_gross", MacroValue = BuildCTC_HTMLBlock("", mGrossColumnDic1, "total", objEmployeeCTC.IncludeAnnually, mGrossColumnDic2) });
                                    }
                                    else
                                    {
                                        SetTabularBody(objEmployeeCTC.MacroTemplates, "@@total_gross", "tr", false, sbMainHeader, null, null, mGrossColumnDic1, true);
                                        if (totalDataDict.ContainsKey("total_gross"))
                                        {
                                            totalDataDict["total_gross"] += mT_Gross;
                                        }
                                        else
                                        {
                                            totalDataDict.Add("total_gross", mT_Gross);
                                        }
                                    }

                                    // Clears the allowance cells before deductions reuse
                                    // key_values.
                                    key_values.Clear();

                                    #region Employee Deductions Details
                                    // With no deduction rows or with ExcludeDeductions set, this
                                    // section is skipped and both deduction totals stay zero.
                                    if (tbldedCTC != null && tbldedCTC.Rows.Count > 0 && !objEmployeeCTC.ExcludeDeductions)
                                    {
                                        var tblDedCTCRow = (from DataRow x in tbldedCTC.AsEnumerable()
                                                            where Convert.ToInt32(x["emp_code"]) == empcode
                                                            select x).FirstOrDefault();

                                        Dictionary<String, String> mAmtColumnDic1 = new Dictionary<String, String>();
                                        Dictionary<String, String> mAmtColumnDic2 = new Dictionary<String, String>();

                                        // Deduction columns of this employee's grade, in print
                                        // order.
                                        foreach (SalaryColumn deduction in bonusList1)
                                        {
                                            // A column missing from the deduction table is
                                            // skipped, even the PT column.
                                            if (tbldedCTC.Columns.Contains(deduction.col_code))
                                            {
                                                // PT comes from the slab table only for lab_flag 1
                                                // with IncludePT. For any other employee the PT
                                                // column falls through to the row branch, where
                                                // neither inner test admits the PT code, so no PT
                                                // appears.
                                                if (deduction.col_code == mPT_Code && mLab_Flag == 1 && objEmployeeCTC.IncludePT)
                                                {
                                                    mAmount = 0;
                                                    mT_Amount = 0;
                                                    // The slab is evaluated for the resolved month. The
                                                    // last argument is true only when the caller named a
                                                    // month.
                                                    mAmount = objSlabMastDB.CalculateSlabValue(mPT_Code, GradeId, mState_Id, tempForMnthYr, empcode, mGender, objEmployeeCTC.forMnthYr == 0 ? false : true);
                                                    // Without IncludeAnnually mT_Amount stays 0, so the
                                                    // annual PT cell reads 0.00 and adds nothing to the
                                                    // annual deductions.
                                                    if (objEmployeeCTC.IncludeAnnually)
                                                    {
                                                        // The yyyyMM value is split into month and year to
                                                        // pick the other month whose slab differs.
                                                        Int32 mnth = CommonFunctions.GetMnthFromMnthYear(tempForMnthYr);
                                                        Int32 _year = CommonFunctions.GetYearFromMnthYear(tempForMnthYr);
                                                        double ptAmt = 0;

                                                        // In February the annual PT is eleven times
                                                        // January's slab plus February's own; for example,
                                                        // 200 * 11 + 300 = 2500.
                                                        if (mnth == 2)
                                                        {
                                                            ptAmt = objSlabMastDB.CalculateSlabValue(mPT_Code, GradeId, mState_Id, CommonFunctions.MonthYear(_year, mnth - 1), empcode, mGender, false);

                                                            mT_Amount = (ptAmt) * 11 + mAmount;
                                                        }
                                                        else
                                                        {
                                                            // Months 4 to 12 look ahead to February of the next
                                                            // year, while months 1 and 3 use February of the
                                                            // same year. So month 6 of year Y uses February of
                                                            // Y+1.
                                                            if (mnth >= 4 && mnth <= 12)
                                                            {
                                                                _year++;
                                                            }
                                                            // For any month other than February, the annual PT
                                                            // is eleven times this month's slab plus the chosen
                                                            // February's slab; for example, 200 * 11 + 300 =
                                                            // 2500.
                                                            ptAmt = objSlabMastDB.CalculateSlabValue(mPT_Code, GradeId, mState_Id, CommonFunctions.MonthYear(_year, 2), empcode, mGender, false);

                                                            mT_Amount = (mAmount) * 11 + ptAmt;
                                                        }
                                                    }
                                                    // A zero or negative slab amount shows no PT cell
                                                    // and adds nothing.
                                                    if (mAmount > 0)
                                                    {
                                                        // Entries are keyed by display name, so a second
                                                        // column with the same name is ignored.
                                                        if (!mAmtColumnDic1.ContainsKey(deduction.col_name))
                                                        {
                                                            // The monthly and annual PT are each rounded away
                                                            // from zero when the column has a rounding mode.
                                                            mAmtColumnDic1.Add(deduction.col_name, String.Format("{0:0.00}", deduction.round_to == SalaryColumn.RoundOff.None ? mAmount : Math.Round(mAmount, MidpointRounding.AwayFromZero)));
                                                            mAmtColumnDic2.Add(deduction.col_name, String.Format("{0:0.00}", deduction.round_to == SalaryColumn.RoundOff.None ? mT_Amount : Math.Round(mT_Amount, MidpointRounding.AwayFromZero)));
                                                            mDeduction = mDeduction + (deduction.round_to == SalaryColumn.RoundOff.None ? mAmount : Math.Round(mAmount, MidpointRounding.AwayFromZero));
                                                            mALL_B_Deduction = mALL_B_Deduction + (deduction.round_to == SalaryColumn.RoundOff.None ? mT_Amount : Math.Round(mT_Amount, MidpointRounding.AwayFromZero));

                                                            key_values.Add(deduction.col_code, String.Format("{0:0.00}", deduction.round_to == SalaryColumn.RoundOff.None ? mAmount : Math.Round(mAmount, MidpointRounding.AwayFromZero)));
                                                            if (totalDataDict.ContainsKey(deduction.col_code))
                                                            {
                                                                totalDataDict[deduction.col_code] += Double.Parse(key_values[deduction.col_code]);
                                                            }
                                                            else
                                                            {
                                                                totalDataDict.Add(deduction.col_code, Double.Parse(key_values[deduction.col_code]));
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (tblDedCTCRow != null)
                                                {
                                                    // Only positive stored amounts are considered; an
                                                    // empty or DBNull cell reads as 0 and is skipped.
                                                    if (Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])) > 0)
                                                    {
                                                        // Statutory deductions need both the employee's own
                                                        // flag and the report flag. For example, PF with
                                                        // pf_flag 1 but IncludePF off is dropped, because
                                                        // the next branch excludes statutory codes.
                                                        if ((deduction.col_code == mPF_Code && pf_flag == 1 && objEmployeeCTC.IncludePF) ||
                                                            (deduction.col_code == mT_PF_Code && pf_flag == 1 && objEmployeeCTC.IncludePF) ||
                                                            (deduction.col_code == mT_VPF_Code && pf_flag == 1 && objEmployeeCTC.IncludePF) ||
                                                            (deduction.col_code == mVPF_Code && pf_flag == 1 && objEmployeeCTC.IncludePF) ||
                                                            (deduction.col_code == mESIC_Code && esic_flag == 1 && objEmployeeCTC.IncludeESIC))
                                                        {
                                                            // A statutory deduction shows its monthly value and
                                                            // twelve times it, rounded separately when the
                                                            // column has a rounding mode.
                                                            if (!mAmtColumnDic1.ContainsKey(deduction.col_name))
                                                            {
                                                                mAmtColumnDic1.Add(deduction.col_name, String.Format("{0:0.00}", deduction.round_to == SalaryColumn.RoundOff.None ? Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])) : Math.Round(Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])), MidpointRounding.AwayFromZero)));
                                                                mAmtColumnDic2.Add(deduction.col_name, String.Format("{0:0.00}", deduction.round_to == SalaryColumn.RoundOff.None ? Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])) * 12 : Math.Round(Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])) * 12, MidpointRounding.AwayFromZero)));
                                                                mDeduction = mDeduction + (deduction.round_to == SalaryColumn.RoundOff.None ? Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])) : Math.Round(Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])), MidpointRounding.AwayFromZero));
                                                                mALL_B_Deduction = mALL_B_Deduction + (deduction.round_to == SalaryColumn.RoundOff.None ? Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])) * 12 : Math.Round(Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])) * 12, MidpointRounding.AwayFromZero));

                                                                key_values.Add(deduction.col_code, String.Format("{0:0.00}", deduction.round_to == SalaryColumn.RoundOff.None ? Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])) : Math.Round(Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])), MidpointRounding.AwayFromZero)));
                                                                if (totalDataDict.ContainsKey(deduction.col_code))
                                                                {
                                                                    totalDataDict[deduction.col_code] += Double.Parse(key_values[deduction.col_code]);
                                                                }
                                                                else
                                                                {
                                                                    totalDataDict.Add(deduction.col_code, Double.Parse(key_values[deduction.col_code]));
                                                                }
                                                            }
                                                        }
                                                        else if (deduction.col_code != mESIC_Code && deduction.col_code != mPT_Code && deduction.col_code != mPF_Code && deduction.col_code != mVPF_Code && deduction.col_code != mT_VPF_Code && deduction.col_code != mT_PF_Code)
                                                        {
                                                            // Non-statutory deductions are shown and summed
                                                            // exactly like statutory ones, with no flag checks.
                                                            if (!mAmtColumnDic1.ContainsKey(deduction.col_name))
                                                            {
                                                                mAmtColumnDic1.Add(deduction.col_name, String.Format("{0:0.00}", deduction.round_to == SalaryColumn.RoundOff.None ? Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])) : Math.Round(Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])), MidpointRounding.AwayFromZero)));
                                                                mAmtColumnDic2.Add(deduction.col_name, String.Format("{0:0.00}", deduction.round_to == SalaryColumn.RoundOff.None ? Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])) * 12 : Math.Round(Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])) * 12, MidpointRounding.AwayFromZero)));
                                                                mDeduction = mDeduction + (deduction.round_to == SalaryColumn.RoundOff.None ? Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])) : Math.Round(Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])), MidpointRounding.AwayFromZero));
                                                                mALL_B_Deduction = mALL_B_Deduction + (deduction.round_to == SalaryColumn.RoundOff.None ? Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])) * 12 : Math.Round(Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])) * 12, MidpointRounding.AwayFromZero));

                                                                key_values.Add(deduction.col_code, String.Format("{0:0.00}", deduction.round_to == SalaryColumn.RoundOff.None ? Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])) : Math.Round(Conversion.Val(Convert.ToString(tblDedCTCRow[deduction.col_code])), MidpointRounding.AwayFromZero)));
                                                                if (totalDataDict.ContainsKey(deduction.col_code))
                                                                {
                                                                    totalDataDict[deduction.col_code] += Double.Parse(key_values[deduction.col_code]);
                                                                }
                                                                else
                                                                {
                                                                    totalDataDict.Add(deduction.col_code, Double.Parse(key_values[deduction.col_code]));
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                            }
                                        }

                                        // For report type 1 the deduction block shows the annual
                                        // column only when IncludeAnnually is set.
                                        if (objEmployeeCTC.CTCReportType == 1)
                                        {
                                            empDataForTemaplate.Add(new MacroTemplate { MacroName = "deduction", MacroValue = BuildCTC_HTMLBlock("Deductions", mAmtColumnDic1, "", objEmployeeCTC.IncludeAnnually, mAmtColumnDic2) });
                                        }
                                    }

                                    // Deduction cells are written only when deductions are not
                                    // excluded and the header list exists.
                                    if (objEmployeeCTC.MacroTemplates != null && objEmployeeCTC.CTCReportType == 2 && !objEmployeeCTC.ExcludeDeductions)
                                    {
                                        if (deductionHeaders != null)
                                        {
                                            SetTabularBody(objEmployeeCTC.MacroTemplates, "@@deduction", "tr", false, sbMainHeader, deductionHeaders, deductionData, key_values, true);
                                        }
                                    }

                                    // Clears the deduction cells before the totals reuse
                                    // key_values.
                                    key_values.Clear();

                                    // With ExcludeDeductions set, no total-deduction block or cell
                                    // is produced, and mDeduction stays zero for take-home.
                                    if (!objEmployeeCTC.ExcludeDeductions)
                                    {
                                        Dictionary<String, String> mAmtColumnDic1 = new Dictionary<String, String>();
                                        Dictionary<String, String> mAmtColumnDic2 = new Dictionary<String, String>();

                                        mAmtColumnDic1.Add("TOTAL DEDUCTION", String.Format("{0:0.00}", mDeduction));
                                        mAmtColumnDic2.Add("TOTAL DEDUCTION", String.Format("{0:0.00}", mALL_B_Deduction));

                                        // key_values now points at the total dictionary; it is
                                        // cleared after the take-home step.
                                        key_values = mAmtColumnDic1;
                                        if (objEmployeeCTC.CTCReportType == 1)
                                        {
                                            empDataForTemaplate.Add(new MacroTemplate { MacroName = "total_deduction", MacroValue = BuildCTC_HTMLBlock("", mAmtColumnDic1, "total", objEmployeeCTC.IncludeAnnually, mAmtColumnDic2) });
                                        }

                                        // The tabular total deduction is monthly only, and its
                                        // running sum uses the unformatted mDeduction.
                                        if (objEmployeeCTC.MacroTemplates != null && objEmployeeCTC.CTCReportType == 2)
                                        {
                                            SetTabularBody(objEmployeeCTC.MacroTemplates, "@@total_deduction", "tr", false, sbMainHeader, null, null, key_values, true);
                                            if (totalDataDict.ContainsKey("total_deduction"))
                                            {
                                                totalDataDict["total_deduction"] += mDeduction;
                                            }
                                            else
                                            {
                                                totalDataDict.Add("total_deduction", mDeduction);
                                            }
                                        }
                                    }
                                    #endregion

                                    Dictionary<String, String> mAmtColumnDic3 = new Dictionary<String, String>();
                                    Dictionary<String, String> mAmtColumnDic4 = new Dictionary<String, String>();

                                    // Take-home is monthly gross minus monthly deductions; for
                                    // example, 20000 - 2000 = 18000. With deductions excluded it
                                    // equals the gross.
                                    mAmtColumnDic3.Add("Monthly Take Home", String.Format("{0:0.00}", mT_Gross - mDeduction));
                                    // Yearly gross is twelve times the monthly gross (20000 * 12 =
                                    // 240000), not the annual accumulator. It can therefore differ
                                    // where annual allowances were rounded separately.
                                    mAmtColumnDic4.Add("Yearly Gross", String.Format("{0:0.00}", mT_Gross * 12));

                                    // Both figures are single-column blocks in report type 1 and
                                    // cells with running sums otherwise.
                                    if (objEmployeeCTC.CTCReportType == 1)
                                    {
                                        empDataForTemaplate.Add(new MacroTemplate { MacroName = "monthly_take_home", MacroValue = BuildCTC_HTMLBlock("", mAmtColumnDic3, "total", false, null) });
                                        empDataForTemaplate.Add(new MacroTemplate { MacroName = "yearly_gross", MacroValue = BuildCTC_HTMLBlock("", mAmtColumnDic4, "total", false, null) });
                                    }
                                    else
                                    {
                                        SetTabularBody(objEmployeeCTC.MacroTemplates, "@@monthly_take_home", "tr", false, sbMainHeader, null, null, mAmtColumnDic3, true);
                                        SetTabularBody(objEmployeeCTC.MacroTemplates, "@@yearly_gross", "tr", false, sbMainHeader, null, null, mAmtColumnDic4, true);
                                        if (totalDataDict.ContainsKey("monthly_take_home"))
                                        {
                                            totalDataDict["monthly_take_home"] += (mT_Gross - mDeduction);
                                        }
                                        else
                                        {
                                            totalDataDict.Add("monthly_take_home", (mT_Gross - mDeduction));
                                        }
                                        if (totalDataDict.ContainsKey("yearly_gross"))
                                        {
                                            totalDataDict["yearly_gross"] += (mT_Gross * 12);
                                        }
                                        else
                                        {
                                            totalDataDict.Add("yearly_gross", (mT_Gross * 12));
                                        }
                                    }

                                    // Clears the take-home dictionary, which key_values still
                                    // points at, before variables reuse it.
                                    key_values.Clear();

                                    #region variable
                                    // Variables are handled only when the variable table has rows;
                                    // otherwise this employee shows no variable amounts.
                                    if (tblDaysCTC != null && tblDaysCTC.Rows.Count > 0)
                                    {
                                        var tblDaysCTCRow = (from DataRow x in tblDaysCTC.AsEnumerable()
                                                             where Convert.ToInt32(x["emp_code"]) == empcode
                                                             select x).FirstOrDefault();

                                        Dictionary<String, String> mAmtColumnDic1 = new Dictionary<String, String>();
                                        Dictionary<String, String> mAmtColumnDic2 = new Dictionary<String, String>();

                                        // Variable columns of this employee's grade, in print
                                        // order.
                                        foreach (SalaryColumn variable in daylist1)
                                        {
                                            if (tblDaysCTC.Columns.Contains(variable.col_code))
                                            {
                                                if (tblDaysCTCRow != null)
                                                {
                                                    if (Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) > 0)
                                                    {
                                                        // Contribution codes need both the employee's flag
                                                        // and the report flag, while company-attached
                                                        // columns are always taken.
                                                        if (((variable.col_code == mPension_Contribution_Code && pf_flag == 1 && objEmployeeCTC.IncludePF) ||
                                                            (variable.col_code == mPF_Contribution_Code && pf_flag == 1 && objEmployeeCTC.IncludePF) ||
                                                            (variable.col_code == mESIC_Cont_Code && esic_flag == 1 && objEmployeeCTC.IncludeESIC) ||
                                                            (variable.col_code == mT_PF_Contribution_Code && pf_flag == 1 && objEmployeeCTC.IncludePF) ||
                                                            (variable.col_code == mT_Pension_Contribution_Code && pf_flag == 1 && objEmployeeCTC.IncludePF)) ||
                                                            variable.loan_part == SalaryColumn.AttachAs.Company
                                                            )
                                                        {
                                                            // Columns with rounding mode None use raw values;
                                                            // the other branch rounds the displayed figures.
                                                            if (variable.round_to == SalaryColumn.RoundOff.None)
                                                            {
                                                                // With IncludeAnnually set, the monthly column and
                                                                // mAnnuDeduction hold monthly shares, and the annual
                                                                // column and mALL_D_Deduction hold annual amounts.
                                                                if (objEmployeeCTC.IncludeAnnually)
                                                                {
                                                                    if (!mAmtColumnDic1.ContainsKey(variable.col_name))
                                                                    {
                                                                        // A company-attached amount is stored as annual, so
                                                                        // it is divided by 12 for the monthly cell, while
                                                                        // any other amount is monthly as stored. For
                                                                        // example, company 12000 shows 1000.00, and a PF
                                                                        // contribution of 1800 shows 1800.00.
                                                                        mAmtColumnDic1.Add(variable.col_name, String.Format("{0:0.00}", variable.loan_part == SalaryColumn.AttachAs.Company ? Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) / 12 : Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code]))));
                                                                        mAnnuDeduction = mAnnuDeduction + (variable.loan_part == SalaryColumn.AttachAs.Company ? Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) / 12 : Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])));
                                                                        // The annual cell keeps a company amount as is and
                                                                        // multiplies any other by 12, so the same examples
                                                                        // show 12000.00 and 21600.00.
                                                                        mAmtColumnDic2.Add(variable.col_name, String.Format("{0:0.00}", variable.loan_part == SalaryColumn.AttachAs.Company ? Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) : Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) * 12));
                                                                        mALL_D_Deduction = mALL_D_Deduction + (variable.loan_part == SalaryColumn.AttachAs.Company ? Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) : Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) * 12);

                                                                        // The tabular cell always carries the annual figure.
                                                                        key_values.Add(variable.col_code, String.Format("{0:0.00}", variable.loan_part == SalaryColumn.AttachAs.Company ? Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) : Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) * 12));
                                                                        if (totalDataDict.ContainsKey(variable.col_code))
                                                                        {
                                                                            totalDataDict[variable.col_code] += Double.Parse(key_values[variable.col_code]);
                                                                        }
                                                                        else
                                                                        {
                                                                            totalDataDict.Add(variable.col_code, Double.Parse(key_values[variable.col_code]));
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Without IncludeAnnually the single column already
                                                                    // shows the annual amount, and mAnnuDeduction adds
                                                                    // annual figures; mALL_D_Deduction is left
                                                                    // untouched.
                                                                    if (!mAmtColumnDic1.ContainsKey(variable.col_name))
                                                                    {
                                                                        // Company amounts stay as stored and others are
                                                                        // multiplied by 12; for example, 1800 shows
                                                                        // 21600.00.
                                                                        mAmtColumnDic1.Add(variable.col_name, String.Format("{0:0.00}", variable.loan_part == SalaryColumn.AttachAs.Company ? Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) : Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) * 12));
                                                                        mAnnuDeduction = mAnnuDeduction + (variable.loan_part == SalaryColumn.AttachAs.Company ? Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) : Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) * 12);

                                                                        key_values.Add(variable.col_code, String.Format("{0:0.00}", variable.loan_part == SalaryColumn.AttachAs.Company ? Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) : Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) * 12));
                                                                        if (totalDataDict.ContainsKey(variable.col_code))
                                                                        {
                                                                            totalDataDict[variable.col_code] += Double.Parse(key_values[variable.col_code]);
                                                                        }
                                                                        else
                                                                        {
                                                                            totalDataDict.Add(variable.col_code, Double.Parse(key_values[variable.col_code]));
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // The rounded branch rounds each displayed figure
                                                                // away from zero, while the accumulators add the
                                                                // unrounded values.
                                                                if (objEmployeeCTC.IncludeAnnually)
                                                                {
                                                                    if (!mAmtColumnDic1.ContainsKey(variable.col_name))
                                                                    {
                                                                        // Company 1000 shows Round(83.33) = 83.00 monthly,
                                                                        // while mAnnuDeduction receives 83.333…
                                                                        mAmtColumnDic1.Add(variable.col_name, String.Format("{0:0.00}", variable.loan_part == SalaryColumn.AttachAs.Company ? Math.Round(Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) / 12, MidpointRounding.AwayFromZero) : Math.Round(Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])), MidpointRounding.AwayFromZero)));
                                                                        // The monthly accumulator adds the unrounded share,
                                                                        // so rounding shows only in the displayed cells.
                                                                        mAnnuDeduction = mAnnuDeduction + (variable.loan_part == SalaryColumn.AttachAs.Company ? Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) / 12 : Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])));
                                                                        mAmtColumnDic2.Add(variable.col_name, String.Format("{0:0.00}", variable.loan_part == SalaryColumn.AttachAs.Company ? Math.Round(Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])), MidpointRounding.AwayFromZero) : Math.Round(Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) * 12, MidpointRounding.AwayFromZero)));
                                                                        mALL_D_Deduction = mALL_D_Deduction + (variable.loan_part == SalaryColumn.AttachAs.Company ? Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) : Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) * 12);

                                                                        key_values.Add(variable.col_code, String.Format("{0:0.00}", variable.loan_part == SalaryColumn.AttachAs.Company ? Math.Round(Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])), MidpointRounding.AwayFromZero) : Math.Round(Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) * 12, MidpointRounding.AwayFromZero)));
                                                                        if (totalDataDict.ContainsKey(variable.col_code))
                                                                        {
                                                                            totalDataDict[variable.col_code] += Double.Parse(key_values[variable.col_code]);
                                                                        }
                                                                        else
                                                                        {
                                                                            totalDataDict.Add(variable.col_code, Double.Parse(key_values[variable.col_code]));
                                                                        }
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Annual-only display: company amounts rounded as
                                                                    // stored, and others rounded after multiplying by
                                                                    // 12.
                                                                    if (!mAmtColumnDic1.ContainsKey(variable.col_name))
                                                                    {
                                                                        mAmtColumnDic1.Add(variable.col_name, String.Format("{0:0.00}", variable.loan_part == SalaryColumn.AttachAs.Company ? Math.Round(Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])), MidpointRounding.AwayFromZero) : Math.Round(Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) * 12, MidpointRounding.AwayFromZero)));
                                                                        mAnnuDeduction = mAnnuDeduction + (variable.loan_part == SalaryColumn.AttachAs.Company ? Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) : Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) * 12);

                                                                        key_values.Add(variable.col_code, String.Format("{0:0.00}", variable.loan_part == SalaryColumn.AttachAs.Company ? Math.Round(Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])), MidpointRounding.AwayFromZero) : Math.Round(Conversion.Val(Convert.ToString(tblDaysCTCRow[variable.col_code])) * 12, MidpointRounding.AwayFromZero)));
                                                                        if (totalDataDict.ContainsKey(variable.col_code))
                                                                        {
                                                                            totalDataDict[variable.col_code] += Double.Parse(key_values[variable.col_code]);
                                                                        }
                                                                        else
                                                                        {
                                                                            totalDataDict.Add(variable.col_code, Double.Parse(key_values[variable.col_code]));
                                                                        }
                                                                    }
                                                                }
                                                            }

                                                        }

                                                    }
                                                }

                                            }
                                        }

                                        // For report type 1 the variable block shows the annual
                                        // column only when IncludeAnnually is set.
                                        if (objEmployeeCTC.CTCReportType == 1)
                                        {
                                            empDataForTemaplate.Add(new MacroTemplate { MacroName = "variable", MacroValue = BuildCTC_HTMLBlock("Variables", mAmtColumnDic1, "", objEmployeeCTC.IncludeAnnually, mAmtColumnDic2) });
                                        }


                                    }
                                    #endregion

                                    // Writes the variable cells even when the variable table had
                                    // no rows, in which case key_values is empty.
                                    if (objEmployeeCTC.MacroTemplates != null && objEmployeeCTC.CTCReportType == 2)
                                    {
                                        if (variableHeaders != null)
                                        {
                                            SetTabularBody(objEmployeeCTC.MacroTemplates, "@@variable", "tr", false, sbMainHeader, variableHeaders, variableData, key_values, true);
                                        }
                                    }

                                    // Clears the variable cells before reimbursements reuse
                                    // key_values.
                                    key_values.Clear();


                                    // Reimbursements may have several rows per employee, one per
                                    // head.
                                    if (tblBondCTC != null)
                                    {
                                        // ToArray gives an empty array, never null, when the
                                        // employee has no reimbursement rows.
                                        var tblReimRow = (from DataRow x in tblBondCTC.AsEnumerable()
                                                          where Convert.ToInt32(x["emp_code"]) == empcode
                                                          select x).ToArray();

                                        Dictionary<String, String> mAmtColumnDic1 = new Dictionary<String, String>();
                                        Dictionary<String, String> mAmtColumnDic2 = new Dictionary<String, String>();

                                        if (tblReimRow != null)
                                        {
                                            if (tblReimRow.Count() > 0)
                                            {
                                                // Heads are keyed by col_name, so a repeated name
                                                // counts only once.
                                                foreach (DataRow reim in tblReimRow)
                                                {
                                                    // The stored amt is annual. With IncludeAnnually it
                                                    // is split into a monthly share and the full annual
                                                    // amount.
                                                    if (objEmployeeCTC.IncludeAnnually)
                                                    {
                                                        if (!mAmtColumnDic1.ContainsKey(Convert.ToString(reim["col_name"])))
                                                        {
                                                            // A round_to of 0 keeps raw values, and anything
                                                            // else rounds away from zero. For example, amt 1000
                                                            // shows 83.33 or 83.00 monthly, and amt 6000 shows
                                                            // 500.00.
                                                            mAmtColumnDic1.Add(Convert.ToString(reim["col_name"]), String.Format("{0:0.00}", Convert.ToInt32(reim["round_to"]) == 0 ? Conversion.Val(Convert.ToString(reim["amt"])) / 12 : Math.Round(Conversion.Val(Convert.ToString(reim["amt"])) / 12, MidpointRounding.AwayFromZero)));
                                                            mAmtColumnDic2.Add(Convert.ToString(reim["col_name"]), String.Format("{0:0.00}", Convert.ToInt32(reim["round_to"]) == 0 ? Conversion.Val(Convert.ToString(reim["amt"])) : Math.Round(Conversion.Val(Convert.ToString(reim["amt"])), MidpointRounding.AwayFromZero)));
                                                            mAnnuReimbursment = mAnnuReimbursment + (Convert.ToInt32(reim["round_to"]) == 0 ? Conversion.Val(Convert.ToString(reim["amt"])) / 12 : Math.Round(Conversion.Val(Convert.ToString(reim["amt"])) / 12, MidpointRounding.AwayFromZero));
                                                            // mALL_T_Deduction collects the annual reimbursement
                                                            // used in the annual cost to company.
                                                            mALL_T_Deduction = mALL_T_Deduction + (Convert.ToInt32(reim["round_to"]) == 0 ? Conversion.Val(Convert.ToString(reim["amt"])) : Math.Round(Conversion.Val(Convert.ToString(reim["amt"])), MidpointRounding.AwayFromZero));

                                                            // Tabular cells and totals for reimbursements are
                                                            // keyed by col_name and carry the annual amount.
                                                            key_values.Add(Convert.ToString(reim["col_name"]), String.Format("{0:0.00}", Convert.ToInt32(reim["round_to"]) == 0 ? Conversion.Val(Convert.ToString(reim["amt"])) : Math.Round(Conversion.Val(Convert.ToString(reim["amt"])), MidpointRounding.AwayFromZero)));
                                                            if (totalDataDict.ContainsKey(Convert.ToString(reim["col_name"])))
                                                            {
                                                                totalDataDict[Convert.ToString(reim["col_name"])] += Double.Parse(key_values[Convert.ToString(reim["col_name"])]);
                                                            }
                                                            else
                                                            {
                                                                totalDataDict.Add(Convert.ToString(reim["col_name"]), Double.Parse(key_values[Convert.ToString(reim["col_name"])]));
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Without IncludeAnnually the single column and
                                                        // mAnnuReimbursment hold the annual amount.
                                                        if (!mAmtColumnDic1.ContainsKey(Convert.ToString(reim["col_name"])))
                                                        {
                                                            mAmtColumnDic1.Add(Convert.ToString(reim["col_name"]), String.Format("{0:0.00}", Convert.ToInt32(reim["round_to"]) == 0 ? Conversion.Val(Convert.ToString(reim["amt"])) : Math.Round(Conversion.Val(Convert.ToString(reim["amt"])), MidpointRounding.AwayFromZero)));
                                                            mAnnuReimbursment = mAnnuReimbursment + (Convert.ToInt32(reim["round_to"]) == 0 ? Conversion.Val(Convert.ToString(reim["amt"])) : Math.Round(Conversion.Val(Convert.ToString(reim["amt"])), MidpointRounding.AwayFromZero));

                                                            key_values.Add(Convert.ToString(reim["col_name"]), String.Format("{0:0.00}", Convert.ToInt32(reim["round_to"]) == 0 ? Conversion.Val(Convert.ToString(reim["amt"])) : Math.Round(Conversion.Val(Convert.ToString(reim["amt"])), MidpointRounding.AwayFromZero)));
                                                            if (totalDataDict.ContainsKey(Convert.ToString(reim["col_name"])))
                                                            {
                                                                totalDataDict[Convert.ToString(reim["col_name"])] += Double.Parse(key_values[Convert.ToString(reim["col_name"])]);
                                                            }
                                                            else
                                                            {
                                                                totalDataDict.Add(Convert.ToString(reim["col_name"]), Double.Parse(key_values[Convert.ToString(reim["col_name"])]));
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // For report type 1 the reimbursement block shows the
                                        // annual column only when IncludeAnnually is set.
                                        if (objEmployeeCTC.CTCReportType == 1)
                                        {
                                            empDataForTemaplate.Add(new MacroTemplate { MacroName = "reimbursement", MacroValue = BuildCTC_HTMLBlock("reimbursement", mAmtColumnDic1, "", objEmployeeCTC.IncludeAnnually, mAmtColumnDic2) });
                                        }
                                    }

                                    if (objEmployeeCTC.MacroTemplates != null && objEmployeeCTC.CTCReportType == 2)
                                    {
                                        if (reimbursmentHeaders != null)
                                        {
                                            // Reimbursement cells are matched by headers only; no
                                            // data field list is passed.
                                            SetTabularBody(objEmployeeCTC.MacroTemplates, "@@reimbursement", "tr", false, sbMainHeader, reimbursmentHeaders, null, key_values, true);
                                        }
                                    }

                                    Dictionary<String, String> mAmtColumnDic5 = new Dictionary<String, String>();
                                    Dictionary<String, String> mAmtColumnDic6 = new Dictionary<String, String>();
                                    Dictionary<String, String> mAmtColumnDic7 = new Dictionary<String, String>();
                                    Dictionary<String, String> mAmtColumnDic8 = new Dictionary<String, String>();
                                    // The first benefits column adds variables and reimbursements.
                                    // It holds monthly shares when annual figures are included and
                                    // annual amounts otherwise.
                                    mAmtColumnDic5.Add("Outside Payroll Benefits", String.Format("{0:0.00}", (mAnnuDeduction + mAnnuReimbursment)));
                                    // The annual benefits column adds the annual variables and
                                    // reimbursements; it is used only when IncludeAnnually is set.
                                    mAmtColumnDic6.Add("Outside Payroll Benefits", String.Format("{0:0.00}", (mALL_D_Deduction + mALL_T_Deduction)));

                                    // Annual cost adds annual gross, variables and reimbursements.
                                    // With IncludeAnnually, for example, 240000 + 21600 + 6000 =
                                    // 267600; otherwise it is monthly gross times 12 plus the
                                    // annual variables and reimbursements.
                                    mAmtColumnDic7.Add("Cost To Company p.a.", String.Format("{0:0.00}", (objEmployeeCTC.IncludeAnnually) ? (mALL_T_Gross + mALL_D_Deduction + mALL_T_Deduction) : (((mT_Gross * 12) + mAnnuDeduction + mAnnuReimbursment))));
                                    // Monthly cost is the same annual sum divided by 12 and
                                    // rounded away from zero; for example, 267600 gives 22300.00.
                                    mAmtColumnDic8.Add("Cost To Company p.m.", String.Format("{0:0.00}", objEmployeeCTC.IncludeAnnually ? Math.Round((mALL_T_Gross + mALL_D_Deduction + mALL_T_Deduction) / 12, MidpointRounding.AwayFromZero) : Math.Round(((mT_Gross * 12) + mAnnuDeduction + mAnnuReimbursment) / 12, MidpointRounding.AwayFromZero)));

                                    if (objEmployeeCTC.CTCReportType == 1)
                                    {
                                        empDataForTemaplate.Add(new MacroTemplate { MacroName = "outside_payroll_benefits", MacroValue = BuildCTC_HTMLBlock("", mAmtColumnDic5, "total", objEmployeeCTC.IncludeAnnually, mAmtColumnDic6) });
                                        empDataForTemaplate.Add(new MacroTemplate { MacroName = "cost_to_company_pa", MacroValue = BuildCTC_HTMLBlock("", mAmtColumnDic7, "total", false, null) });
                                        empDataForTemaplate.Add(new MacroTemplate { MacroName = "cost_to_company_pm", MacroValue = BuildCTC_HTMLBlock("", mAmtColumnDic8, "total", false, null) });

                                        // Notes are passed through unchanged as the last macro.
                                        empDataForTemaplate.Add(new MacroTemplate { MacroName = "notes", MacroValue = objEmployeeCTC.Notes });

                                        // CTCData is keyed by employee code, so an employee
                                        // visited twice makes Add throw, and the catch returns a
                                        // null report.
                                        CTCData.Add(Convert.ToString(empcode), empDataForTemaplate);
                                    }
                                    else
                                    {
                                        // Only the monthly benefits figure reaches the tabular
                                        // report.
                                        SetTabularBody(objEmployeeCTC.MacroTemplates, "@@outside_payroll_benefits", "tr", false, sbMainHeader, null, null, mAmtColumnDic5, true);
                                        SetTabularBody(objEmployeeCTC.MacroTemplates, "@@cost_to_company_pa", "tr", false, sbMainHeader, null, null, mAmtColumnDic7, true);
                                        SetTabularBody(objEmployeeCTC.MacroTemplates, "@@cost_to_company_pm", "tr", false, sbMainHeader, null, null, mAmtColumnDic8, true);

                                        // Notes are sent through key_values without the amount
                                        // formatting flag.
                                        key_values.Clear();
                                        key_values.Add("notes", objEmployeeCTC.Notes);
                                        SetTabularBody(objEmployeeCTC.MacroTemplates, "@@notes", "tr", false, sbMainHeader, null, null, key_values, false);

                                        // Running totals parse back the displayed strings, so they
                                        // match the printed two-decimal values.
                                        if (totalDataDict.ContainsKey("outside_payroll_benefits"))
                                        {
                                            totalDataDict["outside_payroll_benefits"] += Double.Parse(mAmtColumnDic5["Outside Payroll Benefits"]);
                                        }
                                        else
                                        {
                                            totalDataDict.Add("outside_payroll_benefits", Double.Parse(mAmtColumnDic5["Outside Payroll Benefits"]));
                                        }
                                        if (totalDataDict.ContainsKey("cost_to_company_pa"))
                                        {
                                            totalDataDict["cost_to_company_pa"] += Double.Parse(mAmtColumnDic7["Cost To Company p.a."]);
                                        }
                                        else
                                        {
                                            totalDataDict.Add("cost_to_company_pa", Double.Parse(mAmtColumnDic7["Cost To Company p.a."]));
                                        }
                                        if (totalDataDict.ContainsKey("cost_to_company_pm"))
                                        {
                                            totalDataDict["cost_to_company_pm"] += Double.Parse(mAmtColumnDic8["Cost To Company p.m."]);
                                        }
                                        else
                                        {
                                            totalDataDict.Add("cost_to_company_pm", Double.Parse(mAmtColumnDic8["Cost To Company p.m."]));
                                        }

                                        // Notes get a zero placeholder so the totals row still has
                                        // an entry for that template.
                                        if (!totalDataDict.ContainsKey("notes"))
                                        {
                                            totalDataDict.Add("notes", 0);
                                        }

                                        // Paired with the earlier call that passes false, so each
                                        // employee's cells sit between the two row calls.
                                        BuildCTC_HTMLTabularBlock("tr", true, sbMainHeader, null, null, false, null);
                                    }
                                }
                            }
                        }
                        // After every grade and employee, the tabular report gets its totals row
                        // and is closed.
                        if (objEmployeeCTC.MacroTemplates != null && objEmployeeCTC.CTCReportType == 2)
                        {
                            // SetTotalRow receives every section's headers and field lists with
                            // the summed totals, and its returned builder is appended after the
                            // employee rows.
                            sbTotalHeaders = SetTotalRow(objEmployeeCTC, sbTotalHeaders, allowanceHeaders, objEmpFieldList, deductionHeaders, objDedFieldList, variableHeaders, objDayFieldList, reimbursmentHeaders, totalDataDict);

                            sbMainHeader.Append(sbTotalHeaders);

                            // Closing the table must come after the totals row so the row lands
                            // inside it.
                            BuildCTC_HTMLTabularBlock("table", true, sbMainHeader, null, null, false, null);
                            ctcTabularText = new CTCTabular();
                            // TableHeader takes the class member builder, while TableContent takes
                            // the local builder holding the whole table.
                            ctcTabularText.TableHeader = this.sbMainHeader.ToString();
                            ctcTabularText.TableContent = sbMainHeader.ToString();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure, including conversion errors in single rows, discards the partial
                // report. The message is returned and the exception is logged to file.
                errMsg = ex.Message;
                ExceptionHandler.ExceptionLog("Error occured while processing Employee CTC.", ex, System.Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.FileLog);
                return null;
            }

            // The chosen report type decides which of the two results comes back, even if only the
            // other one was built.
            if (objEmployeeCTC.CTCReportType == 1)
                return CTCData;
            else
                return ctcTabularText;

        }
    }
}
