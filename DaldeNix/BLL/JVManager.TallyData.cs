/*
 * Builds the lines of a payroll journal voucher for one month as a DataTable whose every column is
 * text. GetJVTallyData loads the salary column definitions for the filtered grades and turns them
 * into a report field list, adding net pay, employee and breakup fields. It fetches one month of
 * salary data through ReportWriterDB and splits that data into blocks, by grade or by employee.
 * For each block it appends DR, CR and CC (cost-centre breakup) lines, chosen by the debit,
 * credit, category and account-name options in JvFilters, while keeping running debit and credit
 * totals. A closing Total row follows, and an optional merge pass folds lines that share an
 * account name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using Microsoft.VisualBasic;
using SylaTec;
using DaldeNix.DAL;
using DaldeNix.BO;
using SpinePayCommon.BLL;
using DraroTro.BLL;
using DraroTro.BLL.Loan;
using DraroTro.BO;
using SpinePayCommon.BO;
using DaldeNix.DAL.ReportWriter;
using DraroTro.BO.Loan;
using DraroTro.BO.Salary;
using DraroTro.BO.Salary.Helpers;
using static DraroTro.BO.Salary.SalaryColumn;

namespace DaldeNix.BLL
{
    public partial class JVManager
    {
        /// <summary>
        /// Returns null when the report writer gives no rows, when a block ends up with no usable
        /// cost category, or when anything throws. When the salary column list comes back null it
        /// returns the empty table with only its column schema. ConsiderZeroSal, when true, keeps
        /// lines whose amount is zero, which are otherwise left out. It also forces the closing
        /// Total row even when both totals are zero.
        /// </summary>
        public DataTable GetJVTallyData(JvFilters objJvFilters, bool ConsiderZeroSal = false)
        {
            // Filled by reference by GetReportWriterData. Nothing below reads it, so a report
            // writer problem reaches the caller only as the null or empty data check further down.
            string strErrorMsg = string.Empty;
            SalaryColumnDB dbColumn = null;
            SalarySlipDB objSlip = null;
            ReportWriterDB objReportWriter = null;
            // Used once the data is loaded, to fetch the Grade records whose TlyBasicName and
            // TlyNetSalName become account names on block-level earnings and net pay lines.
            GradeManager gradeManager = new GradeManager(this.objSpineUserIdentity);
            SalaryColumnManager salcolumnManager = new SalaryColumnManager(this.objSpineUserIdentity);
            
            DataTable dtJVData = null, dtData = null;
            DataRow drow;

            // Positional indexes into the first six columns of dtJVData. They are correct only
            // while the Columns.Add calls below keep their order; reordering those calls would
            // shift every label and amount into the wrong cell.
            int C_DRCR = 0;
            int C_PARTICULAR = 1;
            int C_COSTCENTER = 2;
            int C_DRAMT = 3;
            int C_CRAMT = 4;
            int C_TALLYACNAME = 5;
            // Caption given to the net pay field whichever source column is picked. Every later
            // read of net pay goes through this one caption.
            string C_NetPay = "NetPay";
            string C_EMP_NAME = "emp_name";
            string C_Emp_T_Code = "emp_t_code";

            // Running totals across all blocks, written into the closing Total row. DR and CR
            // lines add their amounts here. CC breakup lines never do, because they restate
            // amounts already counted on the line they follow.
            double totDrAmt = 0, totCrAmt = 0;

            try
            {
                // All columns are typed string, so amounts are stored as the text formatData
                // returns. The merge pass later strips commas and re-parses that text with
                // Conversion.Val before adding.
                dtJVData = new DataTable();
                dtJVData.Columns.Add(new DataColumn("DR/CR", typeof(string)));
                dtJVData.Columns.Add(new DataColumn("Particular", typeof(string)));
                dtJVData.Columns.Add(new DataColumn("Cost Center", typeof(string)));
                dtJVData.Columns.Add(new DataColumn("DebitAmt", typeof(string)));
                dtJVData.Columns.Add(new DataColumn("CreditAmt", typeof(string)));
                dtJVData.Columns.Add(new DataColumn("Tally A/c Name", typeof(string)));
                // Seventh column, written by name through C_Emp_T_Code rather than by index. CC
                // lines and the Total row leave it empty.
                dtJVData.Columns.Add(new DataColumn(C_Emp_T_Code, typeof(string)));

                List<PrintInPayslip> printInPays = null;
                // JvFor 2 gives the column lookup a filter list holding just PrintInPayslip.No.
                // Any other JvFor leaves the filter null.
                if (objJvFilters.JvFor == 2)
                {
                    printInPays = new List<PrintInPayslip>() { {PrintInPayslip.No} };
                }

                dbColumn = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);
                // Loads the salary column definitions for the grades in the standard filter, with
                // GradeID first converted to a list of ints. Each column carries its grade, name,
                // Tally column name and loan attachment, and the block loop reads all four.
                List<SalaryColumn> Salcolumns = dbColumn.GetList(objJvFilters.objStandardFilters.GradeID.ConvertToListInt(), printInPays);

                // If no columns come back, the whole build is skipped and the method returns
                // dtJVData with its schema and no rows.
                if (Salcolumns != null)
                {
                    // Puts a pseudo column new_basic at the front with no grade set. The allowance
                    // list picks it up by name when the field list carries it, and lstSalColumn
                    // keeps it for every grade. On lines it is labelled Earned Basic and posted to
                    // the grade's TlyBasicName.
                    Salcolumns.Insert(0, new SalaryColumn() { col_code = "new_basic", col_name = "New Basic", PrintOrder = 0, slip =  PrintInPayslip.No });
                    List<PageField> fields = null;
                    fields = new List<PageField>();

                    objSlip = new SalarySlipDB(mCompanyCode);
                    // Builds the report field list from the salary columns. The calls below append
                    // the extra fields the voucher needs, and later steps read dtData by the
                    // captions given here, such as NetPay, TotalEarnings, emp_name and gradeid.
                    fields = objSlip.GetColumnMastFields2(Salcolumns, false, "", "");

                    // JvFor 1 takes net pay from net_sal and any other value takes it from
                    // netpaid. Both are captioned NetPay, so the rest of the method works the same
                    // whichever one was used.
                    if (objJvFilters.JvFor == 1)
                    {
                        fields.Add(new PageField() { FieldName = "net_sal", FieldCaption = C_NetPay, TabName = "ALLOWSAL", DefaultCaption = "Net Salary", ColType = "SALARY" });
                    }
                    else
                    {
                        fields.Add(new PageField() { FieldName = "netpaid", FieldCaption = C_NetPay, TabName = "ALLOWSAL", DefaultCaption = "Net Paid", ColType = "SALARY" });
                    }
                    
                    // TotalEarnings is requested only for Dr 2. Dr 2 is also the one mode that
                    // reads it, posting a single earnings figure per employee, category or grade.
                    if (objJvFilters.Dr == 2)
                    {
                        fields.Add(new PageField() { FieldName = "TE", FieldCaption = "TotalEarnings", TabName = "calctotal", DefaultCaption = "TotalEarnings", ColType = "CALC" });
                    }

                    // emp_code and gradeid drive grouping, grade lookup and loan matching.
                    // emp_name feeds the employee account names and particulars.
                    fields.Add(new PageField() { TabName = "empinfo", FieldName = "emp_code", FieldCaption = "emp_code" });
                    fields.Add(new PageField() { TabName = "empinfo", FieldName = C_EMP_NAME, FieldCaption = C_EMP_NAME });
                    fields.Add(new PageField() { FieldName = "gradeid", FieldCaption = "gradeid", TabName = "DAYSSAL", ColType = "MASTER" });

                    // With a breakup, the data also carries each employee's grade, branch,
                    // department, division, unit, category and group. costCenters and costCategory
                    // are then used as column names into dtData. If either names a column that is
                    // not present, the row lookup throws and the catch returns null.
                    if (objJvFilters.BreakUpRequired)
                    {
                        fields.Add(new PageField() { TabName = "empgrade", FieldName = "grade", FieldCaption = "grade" });
                        fields.Add(new PageField() { TabName = "empbranch", FieldName = "branch", FieldCaption = "branch" });
                        fields.Add(new PageField() { TabName = "empdept", FieldName = "dept", FieldCaption = "dept" });
                        fields.Add(new PageField() { TabName = "DivisionMaster", FieldName = "DivisionName", FieldCaption = "DivisionName" });
                        fields.Add(new PageField() { TabName = "empunit", FieldName = "UnitName", FieldCaption = "UnitName" });
                        fields.Add(new PageField() { TabName = "empcategory", FieldName = "CategoryName", FieldCaption = "CategoryName" });
                        fields.Add(new PageField() { TabName = "empgroup", FieldName = "GroupName", FieldCaption = "GroupName" });
                    }

                    // Both branches request the same emp_t_code field, so the code column is
                    // present whatever PrintEmpCodeWithEmpName says. That flag only changes how
                    // names are composed further down.
                    if (objJvFilters.PrintEmpCodeWithEmpName)
                    {
                        fields.Add(new PageField() { TabName = "empinfo", FieldName = C_Emp_T_Code, FieldCaption = C_Emp_T_Code });
                    }
                    else
                    {
                        fields.Add(new PageField() { TabName = "empinfo", FieldName = C_Emp_T_Code, FieldCaption = C_Emp_T_Code });
                    }

                    FilterAndFields FandF = null;
                    FandF = new FilterAndFields();
                    FandF.PageFieldList = fields;
                    FandF.Filters = objJvFilters.objStandardFilters;
                    // The from and to month are the same, so the data covers just the month in
                    // mnth_year. JvType is passed on as the payslip type.
                    FandF.ReportFilters = new ReportFilters() { fromMnth_year = objJvFilters.mnth_year, toMnth_year = objJvFilters.mnth_year, BaseOnMasterActual = true, BaseOnMasterLatest = false, PayslipType = objJvFilters.JvType };

                    objReportWriter = new ReportWriterDB(mCompanyCode);
                    // dtData is the only source of amounts from here on. Every block, line and
                    // total is derived from its rows.
                    dtData = objReportWriter.GetReportWriterData(FandF, this.objSpineUserIdentity, ref strErrorMsg);
                    // No employees means no voucher. The caller gets null rather than a table
                    // holding only a Total row.
                    if (dtData == null || dtData.Rows.Count == 0)
                        return null;

                    // Allowance codes are names made of a single a or A followed only by digits,
                    // plus new_basic. For example a12 and A3 qualify, while ab1 and a12x do not.
                    // The list spans every grade's fields, so a block can meet codes its own grade
                    // lacks.
                    List<string> aggColumns = fields.Where(x => Regex.IsMatch(x.FieldName, "^[aA]{1}\\d+$") || x.FieldName == "new_basic").Select(x => x.FieldName).Distinct().ToList();
                    // Deduction codes follow the same rule with d or D, for example d4 but not
                    // dx4. Distinct keeps a code listed twice from being posted twice.
                    List<string> deductColumns = fields.Where(x => Regex.IsMatch(x.FieldName, "^[dD]{1}\\d+$")).Select(x => x.FieldName).Distinct().ToList();
                    // Distinct grade ids present in the data, so lstGrades holds just the grades
                    // some block can look up. Convert.ToInt32 throws on a DBNull gradeid, which
                    // ends in the catch.
                    List<int> gradeWiseLoan = dtData.AsEnumerable().Select(a => Convert.ToInt32(a["gradeid"])).Distinct().ToList();

                    List<Grade> lstGrades = gradeManager.GetList(gradeWiseLoan);

                    LoanMasterManager loanMasterManager = new LoanMasterManager(objSpineUserIdentity);
                    List<LoanMaster> lstLoanDetails = null;
                    // Loan master records are loaded only when SepLoanAcc is set. That is also the
                    // one case that reads them, to find each employee's own loan account name.
                    if (objJvFilters.SepLoanAcc)
                    {
                        lstLoanDetails = loanMasterManager.GetList(0);
                    }

                    List<int> jvTypeWiseData = null;
                    string jvTypeGroupBy = string.Empty;
                    List<string> lstCostCenters = null, lstCostCategory = null;

                    // JvType 1 (grade mode) makes one block of lines per grade. Any other JvType
                    // (employee mode) makes one block per employee, and only then are the
                    // @@EmployeeName and @@EmployeeCode placeholders in account names filled.
                    if (objJvFilters.JvType == 1)
                    {
                        jvTypeGroupBy = "gradeid";
                    }
                    else
                    {
                        jvTypeGroupBy = "emp_code";
                    }

                    // Block keys are parsed with Conversion.Val, which reads the leading number of
                    // the text and gives 0 when there is none. For example, 105 gives 105 and 12A
                    // gives 12. Keys that parse to the same number share a block, and the
                    // ascending sort fixes the order of blocks in the output.
                    jvTypeWiseData = dtData.AsEnumerable().Select(a => Convert.ToInt32(Conversion.Val(Convert.ToString(a[jvTypeGroupBy])))).Distinct().OrderBy(a => a).ToList();

                    foreach (int jvTypeGroupWiseData in jvTypeWiseData)
                    {
                        // Rows of the current block. CopyToDataTable throws on an empty sequence,
                        // but each key was read from these same rows, so at least one row matches.
                        DataTable dtTallyData = dtData.AsEnumerable().Where(a => Convert.ToInt32(Conversion.Val(a[jvTypeGroupBy])) == jvTypeGroupWiseData).CopyToDataTable();
                        // Grade of the block's first row. In grade mode every row shares it; in
                        // employee mode it is that employee's grade. It selects the salary columns
                        // and the grade account names for the whole block.
                        int gradeid = dtTallyData.AsEnumerable().Select(a => Convert.ToInt32(a["gradeid"])).FirstOrDefault();

                        // Salary columns of this block's grade plus new_basic. Looking up an
                        // allowance or deduction code that this grade does not have returns null
                        // from this list.
                        List<SalaryColumn> lstSalColumn = Salcolumns.Where(a => a.objGrade.GradeId == gradeid || a.col_code == "new_basic").ToList();
                        // Net pay total of the block, used by the aggregated net pay lines and
                        // added to both running totals in net pay mode. Conversion.Val counts
                        // non-numeric text as 0.
                        double totNetSalaryPerGrade = dtTallyData.AsEnumerable().Sum(a => Conversion.Val(a[C_NetPay]));
                        double totCost = 0; string tallyAcName = string.Empty;

                        // lstCostCenters and lstCostCategory live outside the loop but are rebuilt
                        // for each block when the options ask for them. Since the options do not
                        // change between blocks, they otherwise stay null for the whole run. A
                        // non-null lstCostCategory therefore means lstCostCenters is set too,
                        // which is why some loops below read lstCostCenters with no null check.
                        if (objJvFilters.BreakUpRequired)
                        {
                            lstCostCenters = dtTallyData.AsEnumerable().Select(a => Convert.ToString(a[objJvFilters.costCenters])).Distinct().OrderBy(a => a).ToList();
                            if (!string.IsNullOrEmpty(objJvFilters.costCategory))
                            {
                                lstCostCategory = dtTallyData.AsEnumerable().Select(a => Convert.ToString(a[objJvFilters.costCategory])).Distinct().OrderBy(a => a).ToList();

                                if (objJvFilters.JvType == 1)
                                {
                                    // In grade mode, a blank category value is dropped from the
                                    // list. Employees with a blank category then appear on no
                                    // category-split line, though they still count in block totals
                                    // such as totNetSalaryPerGrade.
                                    lstCostCategory = lstCostCategory.Where(a => a != "").ToList();
                                }

                                // If no category is left, for example a grade block whose
                                // employees all have a blank category, the whole method returns
                                // null. Any lines already built for earlier blocks are discarded.
                                if (lstCostCategory == null || lstCostCategory.Count == 0)
                                {
                                    return null;
                                }
                            }
                        }

                        // Dr 2 and 3 post earnings as debits and then each deduction column,
                        // normally as a credit. Any other Dr value posts net pay on both sides
                        // instead.
                        if (objJvFilters.Dr == 2 || objJvFilters.Dr == 3)
                        {
                            if (objJvFilters.Dr == 2)
                            {
                                // With catAllowance, the Dr 2 earnings debit can be split by cost
                                // category. Without it, the split is by employee or is a single
                                // grade line, depending on DrAccountName.
                                if (objJvFilters.catAllowance)
                                {
                                    if (objJvFilters.DrAccountName == JvAccNameType.Employee)
                                    {
                                        // Employee account names give one debit per employee. The
                                        // category list is not used on this path.
                                        foreach (DataRow dr in dtTallyData.Rows)
                                        {
                                            // The account name is the employee name, with the code
                                            // in brackets when PrintEmpCodeWithEmpName is set. For
                                            // example, name Abc and code E7 give Abc (E7).
                                            string drTallyAcName = objJvFilters.PrintEmpCodeWithEmpName ? dr[C_EMP_NAME].ToString().ToString() + string.Format(" ({0})", dr[C_Emp_T_Code]) : dr[C_EMP_NAME].ToString();

                                            // Zero-earning employees are skipped unless
                                            // ConsiderZeroSal is set. Their amount is still added
                                            // to totDrAmt below, which changes nothing since it is
                                            // zero.
                                            if (ConsiderZeroSal || Convert.ToDouble(dr["TotalEarnings"]) != 0)  //sal is by the ConsiderZeroSal value
                                            {
                                                drow = dtJVData.NewRow();
                                                drow[C_DRCR] = "DR";

                                                // In grade mode, the particular and the cost centre
                                                // both show the employee; in employee mode the line
                                                // reads Total Earning. DrAccountName is Employee
                                                // throughout this loop, so the particular's ternary
                                                // picks the name.
                                                if (objJvFilters.JvType == 1)
                                                {
                                                    drow[C_PARTICULAR] = objJvFilters.DrAccountName == JvAccNameType.Employee ? drTallyAcName : "";
                                                    drow[C_COSTCENTER] = drTallyAcName;
                                                }
                                                else
                                                {
                                                    drow[C_PARTICULAR] = "Total Earning";
                                                    drow[C_COSTCENTER] = "";
                                                }

                                                drow[C_DRAMT] = objSlip.formatData(dr["TotalEarnings"], 11, "", true);
                                                drow[C_TALLYACNAME] = drTallyAcName;
                                                drow[C_Emp_T_Code] = dr[C_Emp_T_Code];
                                                dtJVData.Rows.Add(drow);
                                            }

                                            totDrAmt += Conversion.Val(dr["TotalEarnings"].ToString());
                                        }
                                    }
                                    else
                                    {
                                        // With categories, each category gets one DR line holding
                                        // the summed earnings of its employees. CC lines follow
                                        // it, splitting that sum across cost centres.
                                        if (lstCostCategory != null)
                                        {
                                            foreach (string costcategory in lstCostCategory)
                                            {
                                                // The Count check guards CopyToDataTable, which
                                                // throws on no rows. Every category in the list was
                                                // read from this block's rows.
                                                if (dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCategory]) == costcategory).Count() > 0)
                                                {
                                                    DataTable dtRows = dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCategory]) == costcategory).CopyToDataTable();
                                                    totCost = dtRows.AsEnumerable().Sum(a => Conversion.Val(a["TotalEarnings"]));

                                                    if (ConsiderZeroSal || Convert.ToDouble(totCost) != 0)   //sal is by the ConsiderZeroSal value
                                                    {
                                                        drow = dtJVData.NewRow();
                                                        drow[C_DRCR] = "DR";
                                                        drow[C_PARTICULAR] = "Total Earning";
                                                        drow[C_COSTCENTER] = costcategory;
                                                        drow[C_DRAMT] = objSlip.formatData(totCost, 11, "", true);

                                                        // The account is the grade's TlyBasicName.
                                                        // FirstOrDefault gives null when the grade is
                                                        // missing from lstGrades, and reading TlyBasicName
                                                        // then throws into the catch.
                                                        tallyAcName = lstGrades.Where(a => a.GradeId == gradeid).FirstOrDefault().TlyBasicName;
                                                        if (objJvFilters.JvType != 1)
                                                        {
                                                            // Outside grade mode, the placeholders are replaced
                                                            // with the first row's name and code. The text is
                                                            // upper-cased before each replace, so the result
                                                            // ends up upper case: Salary @@EmployeeName with
                                                            // name Abc becomes SALARY Abc, and the second
                                                            // ToUpper turns it into SALARY ABC.
                                                            tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeName".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_EMP_NAME])).FirstOrDefault());
                                                            tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeCode".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault());
                                                        }
                                                        drow[C_TALLYACNAME] = tallyAcName;
                                                        // emp_t_code comes from the block's first row. In
                                                        // grade mode that is just one of the grade's
                                                        // employees.
                                                        drow[C_Emp_T_Code] = dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault();
                                                        dtJVData.Rows.Add(drow);
                                                    }

                                                    // Added even when the line was skipped as zero.
                                                    // Without ConsiderZeroSal a skipped line means
                                                    // totCost is 0, so the total is unchanged.
                                                    totDrAmt += totCost;

                                                    // CC lines split the category's earnings by cost
                                                    // centre. They have no particular, are not added to
                                                    // totDrAmt, and sit right after their DR line, which
                                                    // the merge pass relies on when moving them.
                                                    foreach (string costcenter in lstCostCenters)
                                                    {
                                                        if (dtRows.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCenters]) == costcenter).Count() > 0)
                                                        {
                                                            var dttemp = dtRows.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCenters]) == costcenter).CopyToDataTable();
                                                            totCost = dttemp.AsEnumerable().Sum(a => Conversion.Val(a["TotalEarnings"]));

                                                            if (ConsiderZeroSal || Convert.ToDouble(totCost) != 0) //sal is by the ConsiderZeroSal value
                                                            {
                                                                drow = dtJVData.NewRow();
                                                                drow[C_DRCR] = "CC";
                                                                drow[C_COSTCENTER] = costcenter;
                                                                drow[C_DRAMT] = objSlip.formatData(dttemp.AsEnumerable().Sum(a => Conversion.Val(Convert.ToString(a["TotalEarnings"]))), 11, "", true);
                                                                drow[C_TALLYACNAME] = costcenter;
                                                                dtJVData.Rows.Add(drow);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // No categories: one DR line for the whole block, with
                                            // costCategoryName as the cost centre label.
                                            totCost = dtTallyData.AsEnumerable().Sum(a => Conversion.Val(a["TotalEarnings"]));

                                            if (ConsiderZeroSal || Convert.ToDouble(totCost) != 0)   //sal is by the ConsiderZeroSal value
                                            {
                                                drow = dtJVData.NewRow();
                                                drow[C_DRCR] = "DR";
                                                drow[C_PARTICULAR] = "Total Earning";
                                                drow[C_COSTCENTER] = objJvFilters.costCategoryName != "" ? objJvFilters.costCategoryName : "";
                                                drow[C_DRAMT] = objSlip.formatData(totCost, 11, "", true);

                                                tallyAcName = lstGrades.Where(a => a.GradeId == gradeid).FirstOrDefault().TlyBasicName;
                                                if (objJvFilters.JvType != 1)
                                                {
                                                    tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeName".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_EMP_NAME])).FirstOrDefault());
                                                    tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeCode".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault());
                                                }
                                                drow[C_TALLYACNAME] = tallyAcName;
                                                drow[C_Emp_T_Code] = dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault();
                                                dtJVData.Rows.Add(drow);
                                            }

                                            totDrAmt += totCost;

                                            // lstCostCenters is only set when BreakUpRequired, so
                                            // this loop only writes lines when the breakup is on.
                                            foreach (string costcenter in lstCostCenters ?? new List<string>())
                                            {
                                                // CopyToDataTable throws on an empty match, so each
                                                // cost centre is counted before the copy is made.
                                                if (dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCenters]) == costcenter).Count() > 0)
                                                {
                                                    DataTable dttemp = dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCenters]) == costcenter).CopyToDataTable();
                                                    totCost = dttemp.AsEnumerable().Sum(a => Conversion.Val(a["TotalEarnings"]));

                                                    if (ConsiderZeroSal || Convert.ToDouble(totCost) != 0) //sal is by the ConsiderZeroSal value
                                                    {
                                                        drow = dtJVData.NewRow();
                                                        drow[C_DRCR] = "CC";
                                                        drow[C_COSTCENTER] = costcenter;
                                                        drow[C_DRAMT] = objSlip.formatData(totCost, 11, "", true);
                                                        drow[C_TALLYACNAME] = costcenter;
                                                        dtJVData.Rows.Add(drow);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Without catAllowance, any account name type other than Grade
                                    // gives one DR per employee, named after the employee. Grade
                                    // gives one DR for the block under the grade's TlyBasicName.
                                    if (objJvFilters.DrAccountName != JvAccNameType.Grade)
                                    {
                                        foreach (DataRow dr in dtTallyData.Rows)
                                        {
                                            string drTallyAcName = objJvFilters.PrintEmpCodeWithEmpName ? dr[C_EMP_NAME].ToString().ToString() + string.Format(" ({0})", dr[C_Emp_T_Code]) : dr[C_EMP_NAME].ToString();
                                            totCost = Conversion.Val(Convert.ToString(dr["TotalEarnings"]));

                                            if (ConsiderZeroSal || Convert.ToDouble(totCost) != 0)  //sal is by the ConsiderZeroSal value
                                            {
                                                drow = dtJVData.NewRow();
                                                drow[C_DRCR] = "DR";
                                                // Grade mode shows the employee as particular;
                                                // employee mode shows Total Earning. The cost centre
                                                // is left blank on this path.
                                                drow[C_PARTICULAR] = objJvFilters.JvType == 1 ? drTallyAcName : "Total Earning";
                                                drow[C_COSTCENTER] = "";
                                                drow[C_DRAMT] = objSlip.formatData(dr["TotalEarnings"], 11, "", true);
                                                drow[C_TALLYACNAME] = drTallyAcName;
                                                drow[C_Emp_T_Code] = dr[C_Emp_T_Code];
                                                dtJVData.Rows.Add(drow);
                                            }

                                            totDrAmt += totCost;
                                        }
                                    }
                                    else
                                    {
                                        // Sum of TotalEarnings over the block, converted through
                                        // string so that Conversion.Val reads each cell as text.
                                        totCost = dtTallyData.AsEnumerable().Sum(a => Conversion.Val(Convert.ToString(a["TotalEarnings"])));

                                        if (ConsiderZeroSal || Convert.ToDouble(totCost) != 0)   //sal is by the ConsiderZeroSal value
                                        {
                                            drow = dtJVData.NewRow();
                                            drow[C_DRCR] = "DR";
                                            drow[C_PARTICULAR] = "Total Earning";
                                            drow[C_COSTCENTER] = "";
                                            drow[C_DRAMT] = objSlip.formatData(totCost, 11, "", true);

                                            tallyAcName = lstGrades.Where(a => a.GradeId == gradeid).FirstOrDefault().TlyBasicName;
                                            if (objJvFilters.JvType != 1)
                                            {
                                                tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeName".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_EMP_NAME])).FirstOrDefault());
                                                tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeCode".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault());
                                            }
                                            drow[C_TALLYACNAME] = tallyAcName;
                                            drow[C_Emp_T_Code] = dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault();
                                            dtJVData.Rows.Add(drow);
                                        }

                                        totDrAmt += totCost;
                                    }
                                }
                            }
                            else if (objJvFilters.Dr == 3)
                            {
                                // Dr 3 posts each allowance column on its own line. A positive sum
                                // becomes a DR line and a negative sum a CR line for its absolute
                                // value. For example, allowance sums of 800 and -150 give DR 800
                                // and CR 150.
                                foreach (string allowance in aggColumns)
                                {
                                    // The category split needs both categories and catAllowance.
                                    // Otherwise each allowance gets one line for the whole block.
                                    if (lstCostCategory != null && objJvFilters.catAllowance)
                                    {
                                        foreach (string costcategory in lstCostCategory)
                                        {
                                            if (dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCategory]) == costcategory).Count() > 0)
                                            {
                                                var dttemp = dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCategory]) == costcategory).CopyToDataTable();
                                                // Sum of one allowance over the employees of this
                                                // category. Conversion.Val counts non-numeric text
                                                // as 0.
                                                double totCostByTallyCat = dttemp.AsEnumerable().Sum(a => Conversion.Val(Convert.ToString(a[allowance])));

                                                if (ConsiderZeroSal || totCostByTallyCat != 0)   //sal is by the ConsiderZeroSal value
                                                {
                                                    drow = dtJVData.NewRow();
                                                    // tempColumn is null when the allowance belongs to
                                                    // another grade. On this category path the line is
                                                    // still added, with an empty particular and account
                                                    // name.
                                                    SalaryColumn tempColumn = lstSalColumn.Where(x => x.col_code == allowance).FirstOrDefault();

                                                    if (tempColumn != null && tempColumn.col_code.ToLower() == "new_basic")
                                                    {
                                                        drow[C_PARTICULAR] = "Earned Basic";
                                                    }
                                                    else
                                                    {
                                                        if (tempColumn != null)
                                                            drow[C_PARTICULAR] = tempColumn.col_name;
                                                        else
                                                            drow[C_PARTICULAR] = "";
                                                    }

                                                    // Negative sums go to totCrAmt and positive ones to
                                                    // totDrAmt, so the Total row matches the amounts
                                                    // actually shown in each column.
                                                    if (totCostByTallyCat < 0)
                                                    {
                                                        totCostByTallyCat = Math.Abs(totCostByTallyCat);
                                                        drow[C_DRCR] = "CR";
                                                        drow[C_CRAMT] = objSlip.formatData(totCostByTallyCat, 11, "", true);
                                                        totCrAmt += totCostByTallyCat;
                                                    }
                                                    else
                                                    {
                                                        drow[C_DRCR] = "DR";
                                                        drow[C_DRAMT] = objSlip.formatData(totCostByTallyCat, 11, "", true);
                                                        totDrAmt += totCostByTallyCat;
                                                    }

                                                    // new_basic posts to the grade's TlyBasicName; any
                                                    // other allowance posts to the column's own
                                                    // TlyColName.
                                                    if (tempColumn != null && tempColumn.col_code.ToLower() == "new_basic")
                                                    {
                                                        tallyAcName = lstGrades.Where(a => a.GradeId == gradeid).FirstOrDefault().TlyBasicName;
                                                    }
                                                    else
                                                    {
                                                        if (tempColumn != null)
                                                            tallyAcName = tempColumn.TlyColName;
                                                        else
                                                            tallyAcName = "";
                                                    }

                                                    if (objJvFilters.JvType != 1)
                                                    {
                                                        tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeName".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_EMP_NAME])).FirstOrDefault());
                                                        tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeCode".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault());
                                                    }

                                                    drow[C_TALLYACNAME] = tallyAcName;
                                                    drow[C_COSTCENTER] = costcategory;
                                                    drow[C_Emp_T_Code] = dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault();
                                                    dtJVData.Rows.Add(drow);

                                                    // CC lines for this allowance and category put the
                                                    // signed sum in the debit column, even when the
                                                    // parent line is a credit. No zero check applies to
                                                    // them.
                                                    foreach (string costcenter in lstCostCenters)
                                                    {
                                                        if (dttemp.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCenters]) == costcenter).Count() > 0)
                                                        {
                                                            var lDtemp = dttemp.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCenters]) == costcenter).CopyToDataTable();
                                                            drow = dtJVData.NewRow();
                                                            drow[C_DRCR] = "CC";
                                                            drow[C_COSTCENTER] = costcenter;
                                                            drow[C_DRAMT] = objSlip.formatData(lDtemp.AsEnumerable().Sum(a => Conversion.Val(Convert.ToString(a[allowance]))), 11, "", true);
                                                            drow[C_TALLYACNAME] = costcenter;
                                                            dtJVData.Rows.Add(drow);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Sum of one allowance over every employee in the block.
                                        double totCostByTallyCat = dtTallyData.AsEnumerable().Sum(a => Conversion.Val(Convert.ToString(a[allowance])));

                                        if (ConsiderZeroSal || totCostByTallyCat != 0)     //sal is by the ConsiderZeroSal value
                                        {
                                            drow = dtJVData.NewRow();
                                            SalaryColumn tempColumn = lstSalColumn.Where(x => x.col_code == allowance).FirstOrDefault();

                                            // Nothing is added for an allowance this grade does
                                            // not have. The CC lines further down sit outside this
                                            // check, so they can still be written for it.
                                            if (tempColumn != null)
                                            {
                                                if (tempColumn.col_code.ToLower() == "new_basic")
                                                {
                                                    drow[C_PARTICULAR] = "Earned Basic";
                                                }
                                                else
                                                {
                                                    drow[C_PARTICULAR] = tempColumn.col_name;
                                                }

                                                if (totCostByTallyCat < 0)
                                                {
                                                    totCostByTallyCat = Math.Abs(totCostByTallyCat);
                                                    drow[C_DRCR] = "CR";
                                                    drow[C_CRAMT] = objSlip.formatData(totCostByTallyCat, 11, "", true);
                                                    totCrAmt += totCostByTallyCat;
                                                }
                                                else
                                                {
                                                    drow[C_DRCR] = "DR";
                                                    drow[C_DRAMT] = objSlip.formatData(totCostByTallyCat, 11, "", true);
                                                    totDrAmt += totCostByTallyCat;
                                                }

                                                if (tempColumn.col_code.ToLower() == "new_basic")
                                                {
                                                    tallyAcName = lstGrades.Where(a => a.GradeId == gradeid).FirstOrDefault().TlyBasicName;
                                                }
                                                else
                                                {
                                                    tallyAcName = tempColumn.TlyColName;
                                                }

                                                if (objJvFilters.JvType != 1)
                                                {
                                                    tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeName".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_EMP_NAME])).FirstOrDefault());
                                                    tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeCode".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault());
                                                }
                                                drow[C_TALLYACNAME] = tallyAcName;
                                                // The cost centre label is costCategoryName, which
                                                // may be empty when no category option was chosen.
                                                drow[C_COSTCENTER] = objJvFilters.costCategoryName;
                                                drow[C_Emp_T_Code] = dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault();
                                                dtJVData.Rows.Add(drow);
                                            }

                                            // CC lines here need catAllowance and either a
                                            // category name or a category column. lstCostCenters
                                            // is null without a breakup, and the ?? turns that
                                            // into an empty loop.
                                            if (objJvFilters.catAllowance && (!string.IsNullOrEmpty(objJvFilters.costCategoryName) || !string.IsNullOrEmpty(objJvFilters.costCategory)))
                                            {
                                                foreach (string costcenter in lstCostCenters ?? new List<string>())
                                                {
                                                    if (dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCenters]) == costcenter).Count() > 0)
                                                    {
                                                        var dttemp = dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCenters]) == costcenter).CopyToDataTable();
                                                        drow = dtJVData.NewRow();
                                                        drow[C_DRCR] = "CC";
                                                        drow[C_COSTCENTER] = costcenter;
                                                        drow[C_DRAMT] = objSlip.formatData(dttemp.AsEnumerable().Sum(a => Conversion.Val(Convert.ToString(a[allowance]))), 11, "", true);
                                                        drow[C_TALLYACNAME] = costcenter;
                                                        dtJVData.Rows.Add(drow);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Deductions are posted for both Dr 2 and Dr 3. A positive amount
                            // becomes a credit and a negative one a debit for its absolute value,
                            // the reverse of allowances. For example, 1500 gives CR 1500 and -200
                            // gives DR 200.
                            foreach (string deduct_code in deductColumns)
                            {
                                // Deduction codes come from all grades, so any code this grade
                                // lacks is skipped here.
                                SalaryColumn tempDeduct = lstSalColumn.Where(a => a.col_code == deduct_code).FirstOrDefault();

                                //if column not found then ignore goto next deduction
                                if (tempDeduct == null)
                                {
                                    continue;
                                }

                                // With SepLoanAcc, loan, personal loan and advance deductions are
                                // posted per employee, so each line can go to that employee's own
                                // loan account. All other deductions are summed.
                                if (objJvFilters.SepLoanAcc && (tempDeduct.loan_part == AttachAs.Loan || tempDeduct.loan_part == AttachAs.PersonalLoan || tempDeduct.loan_part == AttachAs.Advance))
                                {
                                    // Splitting loan lines by category needs catDeductions and
                                    // categories. Each employee is visited under their category
                                    // and labelled with it as cost centre.
                                    if (objJvFilters.catDeductions && lstCostCategory != null)
                                    {
                                        foreach (string costcategory in lstCostCategory)
                                        {
                                            if (dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCategory]) == costcategory).Count() > 0)
                                            {
                                                DataTable dtFilterByCostCat = dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCategory]) == costcategory).CopyToDataTable();
                                                foreach (DataRow dr in dtFilterByCostCat.Rows)
                                                {
                                                    // One employee's amount for this deduction.
                                                    // Conversion.Val counts non-numeric text as 0, and
                                                    // zero amounts are skipped unless ConsiderZeroSal is
                                                    // set.
                                                    double deductAmt = Conversion.Val(Convert.ToString(dr[deduct_code]));

                                                    if (ConsiderZeroSal || deductAmt != 0)    //sal is by the ConsiderZeroSal value
                                                    {
                                                        // The particular is the employee name, with the code
                                                        // in brackets when PrintEmpCodeWithEmpName is set.
                                                        string empTallyName = objJvFilters.PrintEmpCodeWithEmpName ? dr[C_EMP_NAME].ToString() + string.Format(" ({0})", dr[C_Emp_T_Code]) : dr[C_EMP_NAME].ToString();
                                                        drow = dtJVData.NewRow();

                                                        drow[C_PARTICULAR] = empTallyName;

                                                        if (deductAmt < 0)
                                                        {
                                                            deductAmt = Math.Abs(deductAmt);
                                                            drow[C_DRCR] = "DR";
                                                            drow[C_DRAMT] = objSlip.formatData(deductAmt, 11, "", true);
                                                            totDrAmt += deductAmt;
                                                        }
                                                        else
                                                        {
                                                            drow[C_DRCR] = "CR";
                                                            drow[C_CRAMT] = objSlip.formatData(deductAmt, 11, "", true);
                                                            totCrAmt += deductAmt;
                                                        }

                                                        drow[C_COSTCENTER] = costcategory;
                                                        // The account name is the TlyLoanAcName of the loan
                                                        // master row whose emp_code matches this employee
                                                        // and whose loan_code equals the deduction code.
                                                        // With no match, the null-conditional chain gives
                                                        // null.
                                                        tallyAcName = lstLoanDetails?.Where(a => a.emp_code == Convert.ToInt32(dr["emp_code"]) && a.loan_code == deduct_code)?.FirstOrDefault()?.TlyLoanAcName;                                                        

                                                        // Placeholders are filled only for a non-blank name
                                                        // outside grade mode, so an employee with no loan
                                                        // account skips the ToUpper calls.
                                                        if (objJvFilters.JvType != 1 && !string.IsNullOrWhiteSpace(tallyAcName))
                                                        {
                                                            tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeName".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_EMP_NAME])).FirstOrDefault());
                                                            tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeCode".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault());
                                                        }


                                                        drow[C_TALLYACNAME] = tallyAcName;
                                                        // emp_t_code comes from the block's first row, not
                                                        // from dr. In employee mode both are the same
                                                        // employee.
                                                        drow[C_Emp_T_Code] = dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault();
                                                        dtJVData.Rows.Add(drow);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without a category split, every employee in the block
                                        // gets their own loan line with no cost centre label.
                                        foreach (DataRow dr in dtTallyData.Rows)
                                        {
                                            double deductAmt = Conversion.Val(Convert.ToString(dr[deduct_code]));

                                            if (ConsiderZeroSal || deductAmt != 0)    //sal is by the ConsiderZeroSal value
                                            {
                                                string empTallyName = objJvFilters.PrintEmpCodeWithEmpName ? dr[C_EMP_NAME].ToString() + string.Format(" ({0})", dr[C_Emp_T_Code]) : dr[C_EMP_NAME].ToString();
                                                drow = dtJVData.NewRow();

                                                drow[C_PARTICULAR] = empTallyName;

                                                if (deductAmt < 0)
                                                {
                                                    deductAmt = Math.Abs(deductAmt);
                                                    drow[C_DRCR] = "DR";
                                                    drow[C_DRAMT] = objSlip.formatData(deductAmt, 11, "", true);
                                                    totDrAmt += deductAmt;
                                                }
                                                else
                                                {
                                                    drow[C_DRCR] = "CR";
                                                    drow[C_CRAMT] = objSlip.formatData(deductAmt, 11, "", true);
                                                    totCrAmt += deductAmt;
                                                }

                                                tallyAcName = lstLoanDetails?.Where(a => a.emp_code == Convert.ToInt32(dr["emp_code"]) && a.loan_code == deduct_code)?.FirstOrDefault()?.TlyLoanAcName;

                                                if (objJvFilters.JvType != 1 && !string.IsNullOrWhiteSpace(tallyAcName))
                                                {
                                                    tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeName".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_EMP_NAME])).FirstOrDefault());
                                                    tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeCode".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault());
                                                }

                                                drow[C_TALLYACNAME] = tallyAcName;
                                                drow[C_Emp_T_Code] = dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault();
                                                dtJVData.Rows.Add(drow);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Other deductions with catDeductions and categories get one
                                    // line per category holding the summed deduction, followed by
                                    // its CC lines.
                                    if (lstCostCategory != null && objJvFilters.catDeductions)
                                    {
                                        foreach (string costcategory in lstCostCategory)
                                        {
                                            if (dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCategory]) == costcategory).Count() > 0)
                                            {
                                                DataTable dtFilterByCostCat = dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCategory]) == costcategory).CopyToDataTable();
                                                double deductAcNameAmt = dtFilterByCostCat.AsEnumerable().Sum(a => Conversion.Val(a[deduct_code]));

                                                if (ConsiderZeroSal || deductAcNameAmt != 0)   //sal is by the ConsiderZeroSal value
                                                {
                                                    drow = dtJVData.NewRow();
                                                    drow[C_PARTICULAR] = tempDeduct.col_name;

                                                    if (deductAcNameAmt < 0)
                                                    {
                                                        deductAcNameAmt = Math.Abs(deductAcNameAmt);
                                                        drow[C_DRCR] = "DR";
                                                        drow[C_DRAMT] = objSlip.formatData(deductAcNameAmt, 11, "", true);
                                                        totDrAmt += deductAcNameAmt;
                                                    }
                                                    else
                                                    {
                                                        drow[C_DRCR] = "CR";
                                                        drow[C_CRAMT] = objSlip.formatData(deductAcNameAmt, 11, "", true);
                                                        totCrAmt += deductAcNameAmt;
                                                    }

                                                    drow[C_COSTCENTER] = costcategory;
                                                    // The account is the deduction column's TlyColName,
                                                    // shared by every category. The merge pass can
                                                    // therefore fold these category lines into one.
                                                    tallyAcName = tempDeduct.TlyColName;

                                                    if (objJvFilters.JvType != 1)
                                                    {
                                                        tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeName".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_EMP_NAME])).FirstOrDefault());
                                                        tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeCode".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault());
                                                    }

                                                    drow[C_TALLYACNAME] = tallyAcName;
                                                    drow[C_Emp_T_Code] = dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault();
                                                    dtJVData.Rows.Add(drow);

                                                    // CC lines for a deduction follow the parent's sign
                                                    // rule: a negative sum goes in the debit column as
                                                    // its absolute value, anything else in the credit
                                                    // column. No zero check applies to them.
                                                    foreach (string costcenter in lstCostCenters)
                                                    {
                                                        if (dtFilterByCostCat.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCenters]) == costcenter).Count() > 0)
                                                        {
                                                            var dttemp = dtFilterByCostCat.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCenters]) == costcenter).CopyToDataTable();
                                                            drow = dtJVData.NewRow();
                                                            drow[C_DRCR] = "CC";
                                                            drow[C_PARTICULAR] = "";
                                                            drow[C_COSTCENTER] = costcenter;
                                                            deductAcNameAmt = dttemp.AsEnumerable().Sum(a => Conversion.Val(Convert.ToString(a[deduct_code])));

                                                            if (deductAcNameAmt < 0)
                                                            {
                                                                deductAcNameAmt = Math.Abs(deductAcNameAmt);
                                                                drow[C_DRAMT] = objSlip.formatData(deductAcNameAmt, 11, "", true);
                                                            }
                                                            else
                                                            {
                                                                drow[C_CRAMT] = objSlip.formatData(deductAcNameAmt, 11, "", true);
                                                            }

                                                            drow[C_TALLYACNAME] = costcenter;
                                                            dtJVData.Rows.Add(drow);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without a category split, each deduction gets one line
                                        // for the whole block.
                                        double deductAcNameAmt = dtTallyData.AsEnumerable().Sum(a => Conversion.Val(a[deduct_code]));

                                        if (ConsiderZeroSal || deductAcNameAmt != 0)    //sal is by the ConsiderZeroSal value
                                        {
                                            drow = dtJVData.NewRow();
                                            drow[C_PARTICULAR] = tempDeduct.col_name;

                                            if (deductAcNameAmt < 0)
                                            {
                                                deductAcNameAmt = Math.Abs(deductAcNameAmt);
                                                drow[C_DRCR] = "DR";
                                                drow[C_DRAMT] = objSlip.formatData(deductAcNameAmt, 11, "", true);
                                                totDrAmt += deductAcNameAmt;
                                            }
                                            else
                                            {
                                                drow[C_DRCR] = "CR";
                                                drow[C_CRAMT] = objSlip.formatData(deductAcNameAmt, 11, "", true);
                                                totCrAmt += deductAcNameAmt;
                                            }

                                            // The cost centre label is set only when catDeductions
                                            // is on; otherwise the cell stays empty.
                                            if (objJvFilters.catDeductions)
                                            {
                                                drow[C_COSTCENTER] = objJvFilters.costCategoryName;
                                            }

                                            tallyAcName = tempDeduct.TlyColName;

                                            if (objJvFilters.JvType != 1)
                                            {
                                                tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeName".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_EMP_NAME])).FirstOrDefault());
                                                tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeCode".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault());
                                            }
                                            drow[C_TALLYACNAME] = tallyAcName;
                                            drow[C_Emp_T_Code] = dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault();
                                            dtJVData.Rows.Add(drow);
                                            // CC lines under a block-level deduction need
                                            // catDeductions and a category name or column. They
                                            // use the same sign rule as the parent line.
                                            if (objJvFilters.catDeductions && (!string.IsNullOrEmpty(objJvFilters.costCategoryName) || !string.IsNullOrEmpty(objJvFilters.costCategory)))
                                            {
                                                foreach (string costcenter in lstCostCenters ?? new List<string>())
                                                {
                                                    if (dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCenters]) == costcenter).Count() > 0)
                                                    {
                                                        var dttemp = dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCenters]) == costcenter).CopyToDataTable();
                                                        drow = dtJVData.NewRow();
                                                        drow[C_DRCR] = "CC";
                                                        drow[C_PARTICULAR] = "";
                                                        drow[C_COSTCENTER] = costcenter;
                                                        deductAcNameAmt = dttemp.AsEnumerable().Sum(a => Conversion.Val(Convert.ToString(a[deduct_code])));

                                                        if (deductAcNameAmt < 0)
                                                        {
                                                            deductAcNameAmt = Math.Abs(deductAcNameAmt);
                                                            drow[C_DRAMT] = objSlip.formatData(deductAcNameAmt, 11, "", true);
                                                        }
                                                        else
                                                        {
                                                            drow[C_CRAMT] = objSlip.formatData(deductAcNameAmt, 11, "", true);
                                                        }

                                                        drow[C_TALLYACNAME] = costcenter;
                                                        dtJVData.Rows.Add(drow);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Net pay mode: Aggregate posts net pay to the grade's TlyNetSalName,
                            // split by category when categories exist. Other account name types
                            // get one line per employee.
                            if (objJvFilters.DrAccountName == JvAccNameType.Aggregate)
                            {
                                //Group of Net-Pay
                                if (lstCostCategory != null)
                                {
                                    foreach (string costcategory in lstCostCategory)
                                    {
                                        if (dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCategory]) == costcategory).Count() > 0)
                                        {
                                            DataTable dtRows = dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCategory]) == costcategory).CopyToDataTable();
                                            // The category's net pay is summed twice, once for the
                                            // zero test and once for the amount written.
                                            if (ConsiderZeroSal || Convert.ToDouble(dtRows.AsEnumerable().Sum(a => Conversion.Val(Convert.ToString(a[C_NetPay])))) != 0) //sal is by the ConsiderZeroSal value
                                            {
                                                drow = dtJVData.NewRow();
                                                drow[C_DRCR] = "DR";
                                                drow[C_PARTICULAR] = "Net Pay";
                                                drow[C_DRAMT] = objSlip.formatData(dtRows.AsEnumerable().Sum(a => Conversion.Val(Convert.ToString(a[C_NetPay]))), 11, "", true);
                                                // Account for the aggregated net pay debit, with
                                                // placeholders filled outside grade mode.
                                                tallyAcName = lstGrades.Where(a => a.GradeId == gradeid).FirstOrDefault().TlyNetSalName;

                                                if (objJvFilters.JvType != 1)
                                                {
                                                    tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeName".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_EMP_NAME])).FirstOrDefault());
                                                    tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeCode".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault());
                                                }
                                                drow[C_TALLYACNAME] = tallyAcName;
                                                drow[C_Emp_T_Code] = dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault();
                                                dtJVData.Rows.Add(drow);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    if (ConsiderZeroSal || Convert.ToDouble(totNetSalaryPerGrade) != 0) //sal is by the ConsiderZeroSal value
                                    {
                                        drow = dtJVData.NewRow();
                                        drow[C_DRCR] = "DR";
                                        drow[C_PARTICULAR] = "Net Pay";
                                        drow[C_DRAMT] = objSlip.formatData(totNetSalaryPerGrade, 11, "", true);
                                        tallyAcName = lstGrades.Where(a => a.GradeId == gradeid).FirstOrDefault().TlyNetSalName;

                                        if (objJvFilters.JvType != 1)
                                        {
                                            tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeName".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_EMP_NAME])).FirstOrDefault());
                                            tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeCode".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault());
                                        }
                                        drow[C_TALLYACNAME] = tallyAcName;
                                        drow[C_Emp_T_Code] = dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault();
                                        dtJVData.Rows.Add(drow);
                                    }
                                }

                                // totDrAmt takes the block's net pay once, whether it was posted
                                // as one line or split by category, and even when a zero line was
                                // skipped. It therefore also counts employees left off the
                                // category lines, such as those with a blank category in grade
                                // mode.
                                totDrAmt += totNetSalaryPerGrade;
                            }
                            else
                            {
                                //one Net-Pay per employee
                                foreach (DataRow dr in dtTallyData.Rows)
                                {
                                    // Per-employee debit. Zero net pay is skipped unless
                                    // ConsiderZeroSal is set, while the total below still adds it.
                                    if (ConsiderZeroSal || Convert.ToDouble(dr[C_NetPay]) != 0) //sal is by the ConsiderZeroSal value
                                    {
                                        string drTallyAcName = objJvFilters.PrintEmpCodeWithEmpName ? dr[C_EMP_NAME].ToString().ToString() + string.Format(" ({0})", dr[C_Emp_T_Code]) : dr[C_EMP_NAME].ToString();
                                        drow = dtJVData.NewRow();
                                        drow[C_DRCR] = "DR";

                                        // Only Employee names in grade mode show the employee as
                                        // particular, and they also set the cost centre to the
                                        // name when a breakup is on. Every other case reads Net
                                        // Pay.
                                        if (objJvFilters.DrAccountName == JvAccNameType.Employee && objJvFilters.JvType == 1)
                                        {
                                            drow[C_PARTICULAR] = drTallyAcName;
                                            drow[C_COSTCENTER] = objJvFilters.BreakUpRequired ? drTallyAcName : "";
                                        }
                                        else
                                        {
                                            drow[C_PARTICULAR] = "Net Pay";
                                        }

                                        drow[C_DRAMT] = objSlip.formatData(dr[C_NetPay], 11, "", true);
                                        // The account name is filled only for the Employee account
                                        // type. Other types leave it blank, which also keeps these
                                        // lines out of the merge.
                                        drow[C_TALLYACNAME] = objJvFilters.DrAccountName == JvAccNameType.Employee ? drTallyAcName : "";
                                        drow[C_Emp_T_Code] = dr[C_Emp_T_Code];
                                        dtJVData.Rows.Add(drow);
                                    }

                                    totDrAmt += Conversion.Val(dr[C_NetPay].ToString());
                                }
                            }

                            // Credit side: Cr 1, or Cr 2 with a Bank or Aggregate account, credits
                            // net pay in bulk. Any other combination credits each employee
                            // separately.
                            if (objJvFilters.Cr == 1 || (objJvFilters.Cr == 2 && (objJvFilters.CrAccountName == JvAccNameType.Bank || objJvFilters.CrAccountName == JvAccNameType.Aggregate)))
                            {
                                if (objJvFilters.catNetPay && lstCostCategory != null)
                                {
                                    foreach (string costcategory in lstCostCategory)
                                    {
                                        if (dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCategory]) == costcategory).Count() > 0)
                                        {
                                            DataTable dtRows = dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCategory]) == costcategory).CopyToDataTable();

                                            // This test needs a positive total rather than a
                                            // non-zero one. A category whose net pay sums below
                                            // zero is left out unless ConsiderZeroSal is set.
                                            if (ConsiderZeroSal || Convert.ToDouble(dtRows.AsEnumerable().Sum(a => Conversion.Val(Convert.ToString(a[C_NetPay])))) > 0)  //sal is by the ConsiderZeroSal value
                                            {
                                                drow = dtJVData.NewRow();
                                                drow[C_DRCR] = "CR";
                                                drow[C_PARTICULAR] = "Net Pay";
                                                drow[C_COSTCENTER] = costcategory;

                                                drow[C_CRAMT] = objSlip.formatData(dtRows.AsEnumerable().Sum(a => Conversion.Val(Convert.ToString(a[C_NetPay]))), 11, "", true);

                                                // Cr 1 credits the bank named in the standard
                                                // filters. Cr 2 with Aggregate uses the grade's
                                                // TlyNetSalName, with placeholders filled outside
                                                // grade mode.
                                                if (objJvFilters.Cr == 1)
                                                {
                                                    drow[C_TALLYACNAME] = objJvFilters.objStandardFilters.BankName;
                                                }
                                                else if (objJvFilters.Cr == 2)
                                                {
                                                    if (objJvFilters.CrAccountName == JvAccNameType.Bank)
                                                    {
                                                        if (!objJvFilters.catNetPay)
                                                        {
                                                            drow[C_TALLYACNAME] = objJvFilters.objStandardFilters.BankName;
                                                        }
                                                    }
                                                    else if (objJvFilters.CrAccountName == JvAccNameType.Aggregate)
                                                    {
                                                        tallyAcName = lstGrades.Where(a => a.GradeId == gradeid).FirstOrDefault().TlyNetSalName;
                                                        if (objJvFilters.JvType != 1)
                                                        {
                                                            tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeName".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_EMP_NAME])).FirstOrDefault());
                                                            tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeCode".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault());
                                                        }
                                                        drow[C_TALLYACNAME] = tallyAcName;
                                                    }
                                                }

                                                drow[C_Emp_T_Code] = dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault();

                                                dtJVData.Rows.Add(drow);
                                            }

                                            // CC lines of the net pay credit carry their share in
                                            // the credit column and are skipped when zero unless
                                            // ConsiderZeroSal is set.
                                            foreach (string costcenter in lstCostCenters)
                                            {
                                                if (dtRows.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCenters]) == costcenter).Count() > 0)
                                                {
                                                    var dttemp = dtRows.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCenters]) == costcenter).CopyToDataTable();

                                                    if (ConsiderZeroSal || Convert.ToDouble(dttemp.AsEnumerable().Sum(a => Conversion.Val(Convert.ToString(a[C_NetPay])))) != 0) //sal is by the ConsiderZeroSal value
                                                    {
                                                        drow = dtJVData.NewRow();
                                                        drow[C_DRCR] = "CC";
                                                        drow[C_PARTICULAR] = "";
                                                        drow[C_COSTCENTER] = costcenter;
                                                        drow[C_CRAMT] = objSlip.formatData(dttemp.AsEnumerable().Sum(a => Conversion.Val(Convert.ToString(a[C_NetPay]))), 11, "", true);
                                                        drow[C_TALLYACNAME] = costcenter;
                                                        dtJVData.Rows.Add(drow);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // No category split: one CR line for the block's whole net
                                    // pay.
                                    if (ConsiderZeroSal || Convert.ToDouble(totNetSalaryPerGrade) != 0)//sal is by the ConsiderZeroSal value
                                    {
                                        drow = dtJVData.NewRow();
                                        drow[C_DRCR] = "CR";
                                        drow[C_PARTICULAR] = "Net Pay";

                                        // With catNetPay, costCategoryName labels the line;
                                        // otherwise the cost centre stays empty.
                                        if (objJvFilters.catNetPay)
                                        {
                                            drow[C_COSTCENTER] = objJvFilters.costCategoryName;
                                        }

                                        drow[C_CRAMT] = objSlip.formatData(totNetSalaryPerGrade, 11, "", true);

                                        if (objJvFilters.Cr == 1)
                                        {
                                            drow[C_TALLYACNAME] = objJvFilters.objStandardFilters.BankName;
                                        }
                                        else if (objJvFilters.Cr == 2)
                                        {
                                            if (objJvFilters.CrAccountName == JvAccNameType.Bank)
                                            {
                                                if (!objJvFilters.catNetPay)
                                                {
                                                    drow[C_TALLYACNAME] = objJvFilters.objStandardFilters.BankName;
                                                }
                                            }
                                            else if (objJvFilters.CrAccountName == JvAccNameType.Aggregate)
                                            {
                                                tallyAcName = lstGrades.Where(a => a.GradeId == gradeid).FirstOrDefault().TlyNetSalName;

                                                if (objJvFilters.JvType != 1)
                                                {
                                                    tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeName".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_EMP_NAME])).FirstOrDefault());
                                                    tallyAcName = tallyAcName.ToUpper().Replace("@@EmployeeCode".ToUpper(), dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault());
                                                }
                                                drow[C_TALLYACNAME] = tallyAcName;
                                            }
                                        }

                                        drow[C_Emp_T_Code] = dtTallyData.AsEnumerable().Select(a => System.Convert.ToString(a[C_Emp_T_Code])).FirstOrDefault();
                                        dtJVData.Rows.Add(drow);
                                    }

                                    // CC lines after the block's net pay credit need catNetPay and
                                    // a category name or column. A null lstCostCenters becomes an
                                    // empty loop.
                                    if (objJvFilters.catNetPay && (!string.IsNullOrEmpty(objJvFilters.costCategoryName) || !string.IsNullOrEmpty(objJvFilters.costCategory)))
                                    {
                                        foreach (string costcenter in lstCostCenters ?? new List<string>())
                                        {
                                            if (dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCenters]) == costcenter).Count() > 0)
                                            {
                                                var dttemp = dtTallyData.AsEnumerable().Where(a => Convert.ToString(a[objJvFilters.costCenters]) == costcenter).CopyToDataTable();

                                                if (ConsiderZeroSal || Convert.ToDouble(dttemp.AsEnumerable().Sum(a => Conversion.Val(Convert.ToString(a[C_NetPay])))) != 0) //sal is by the ConsiderZeroSal value
                                                {
                                                    drow = dtJVData.NewRow();
                                                    drow[C_DRCR] = "CC";
                                                    drow[C_PARTICULAR] = "";
                                                    drow[C_COSTCENTER] = costcenter;
                                                    drow[C_CRAMT] = objSlip.formatData(dttemp.AsEnumerable().Sum(a => Conversion.Val(Convert.ToString(a[C_NetPay]))), 11, "", true);
                                                    drow[C_TALLYACNAME] = costcenter;
                                                    dtJVData.Rows.Add(drow);

                                                }
                                            }
                                        }
                                    }
                                }
                                // totCrAmt adds the same block net pay that the debit side added,
                                // so in net pay mode each block contributes equal debit and credit
                                // to the Total row.
                                totCrAmt += totNetSalaryPerGrade;
                            }
                            else
                            {
                                //one GL per emp
                                foreach (DataRow dr in dtTallyData.Rows)
                                {
                                    // Per-employee credit, posted to the employee's name, with the
                                    // code in brackets when PrintEmpCodeWithEmpName is set.
                                    string drTallyAcName = objJvFilters.PrintEmpCodeWithEmpName ? dr[C_EMP_NAME].ToString().ToString() + string.Format(" ({0})", dr[C_Emp_T_Code]) : dr[C_EMP_NAME].ToString();

                                    if (ConsiderZeroSal || Convert.ToDouble(dr[C_NetPay]) != 0) //sal is by the ConsiderZeroSal value
                                    {
                                        drow = dtJVData.NewRow();
                                        drow[C_DRCR] = "CR";

                                        // Grade mode shows the employee as particular; employee
                                        // mode shows Net Pay.
                                        drow[C_PARTICULAR] = objJvFilters.JvType == 1 ? drTallyAcName : "Net Pay";

                                        drow[C_CRAMT] = objSlip.formatData(dr[C_NetPay], 11, "", true);
                                        drow[C_TALLYACNAME] = drTallyAcName;
                                        drow[C_Emp_T_Code] = dr[C_Emp_T_Code];
                                        dtJVData.Rows.Add(drow);
                                    }

                                    totCrAmt += Conversion.Val(dr[C_NetPay].ToString());
                                }
                            }
                        }
                    }

                    // One Total row closes the whole voucher, written when anything was posted or
                    // when ConsiderZeroSal is set. Its DR/CR cell holds the text <b>Total<b>, and
                    // its empty account name keeps it out of merging.
                    if (ConsiderZeroSal || Convert.ToDouble(totDrAmt) != 0 || Convert.ToDouble(totCrAmt) != 0)
                    {
                        drow = dtJVData.NewRow();
                        drow[C_DRCR] = "<b>Total<b>";
                        drow[C_PARTICULAR] = "";
                        drow[C_DRAMT] = objSlip.formatData(totDrAmt, 11, "", true);
                        drow[C_CRAMT] = objSlip.formatData(totCrAmt, 11, "", true);
                        drow[C_TALLYACNAME] = "";
                        dtJVData.Rows.Add(drow);
                    }

                    // MergeJVAcc folds each DR or CR line with a non-empty account name into the
                    // first line with that name, adding debit to debit and credit to credit. CC
                    // lines that followed a folded line move under the CC block of that first
                    // line. Everything else is copied across in order.
                    if (objJvFilters.MergeJVAcc)
                    {
                        if (dtJVData.Rows.Count > 0)
                        {
                            // Clone copies only the schema. Rows are then copied or inserted one
                            // by one.
                            DataTable finalTable = dtJVData.Clone();
                            bool handleCCAmt = false;
                            string previousGL = "";
                            for (int i = 0; i < dtJVData.Rows.Count; i++)
                            {
                                bool glFound = false;
                                // Only DR and CR lines with an account name can merge. CC lines
                                // and the Total row never do.
                                if (dtJVData.Rows[i][C_TALLYACNAME].ToString() != "" && (dtJVData.Rows[i][C_DRCR].ToString() == "DR" || dtJVData.Rows[i][C_DRCR].ToString() == "CR"))
                                {
                                    // Searches finalTable from the top, so the first line with
                                    // that account name receives every later matching amount.
                                    for (int j = 0; j < finalTable.Rows.Count; j++)
                                    {
                                        if (dtJVData.Rows[i][C_TALLYACNAME].ToString() == finalTable.Rows[j][C_TALLYACNAME].ToString())
                                        {
                                            // Matching is by account name alone, so a CR line can
                                            // fold into a line labelled DR, adding its amount to
                                            // the credit column. Amounts are formatted text, so
                                            // commas are removed before Conversion.Val. For
                                            // example, 1,000.00 plus 250.00 gives 1250, which
                                            // formatData turns back into text.
                                            if (dtJVData.Rows[i][C_CRAMT].ToString() != "")
                                            {
                                                finalTable.Rows[j][C_CRAMT] = objSlip.formatData((Conversion.Val(finalTable.Rows[j][C_CRAMT].ToString().Replace(",", "")) + Conversion.Val(dtJVData.Rows[i][C_CRAMT].ToString().Replace(",", ""))), 11, "", true);
                                            }
                                            if (dtJVData.Rows[i][C_DRAMT].ToString() != "")
                                            {
                                                finalTable.Rows[j][C_DRAMT] = objSlip.formatData((Conversion.Val(finalTable.Rows[j][C_DRAMT].ToString().Replace(",", "")) + Conversion.Val(dtJVData.Rows[i][C_DRAMT].ToString().Replace(",", ""))), 11, "", true);
                                            }
                                            glFound = true;
                                            // Marks that the CC lines right after this folded line
                                            // must move under previousGL's block rather than being
                                            // appended at the end.
                                            handleCCAmt = true;
                                            previousGL = dtJVData.Rows[i][C_TALLYACNAME].ToString();
                                            break;
                                        }
                                    }
                                }
                                // Any non-CC line that did not merge ends the run of CC lines that
                                // belonged to an earlier folded line.
                                if (!glFound && dtJVData.Rows[i][C_DRCR].ToString() != "CC")
                                {
                                    handleCCAmt = false;
                                }
                                // Moves the run of CC lines that follows a folded line. CC lines
                                // are written only when lstCostCenters is set, which needs
                                // BreakUpRequired, so the flag check here matches every run that
                                // exists.
                                if (objJvFilters.BreakUpRequired & handleCCAmt && dtJVData.Rows[i][C_DRCR].ToString() == "CC")
                                {
                                    bool ccFound = false;
                                    bool found = false;
                                    // ch and i advance together over consecutive CC lines, so the
                                    // outer loop does not visit them again. The loop stops at the
                                    // first non-CC line or at the end of the table.
                                    for (int k = 0, ch = i; ch < dtJVData.Rows.Count; ch++, i++)
                                    {
                                        if (dtJVData.Rows[ch][C_DRCR].ToString() == "CC")
                                        {
                                            if (!ccFound)
                                            {
                                                k = 0;
                                                // On the first CC line, k walks finalTable from the
                                                // row named previousGL over its CC rows. It stops on
                                                // the last of them, or on that row itself when it
                                                // has none.
                                                for (; k < finalTable.Rows.Count; k++)
                                                {
                                                    if (finalTable.Rows[k][C_TALLYACNAME].ToString() == previousGL)
                                                    {
                                                        ccFound = true;
                                                    }
                                                    if (ccFound && (finalTable.Rows[k][C_DRCR].ToString() == "CC" || finalTable.Rows[k][C_TALLYACNAME].ToString() == previousGL))
                                                    {
                                                        if (finalTable.Rows.Count > k + 1)
                                                        {
                                                            if (finalTable.Rows[k + 1][C_DRCR].ToString() != "CC")
                                                            {
                                                                found = true;
                                                                break;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            found = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }

                                            // Each CC line is inserted just after position k, and
                                            // k moves on, so the moved lines keep their order
                                            // behind the existing CC block. Cost centres are not
                                            // combined, so the same cost centre can appear twice
                                            // under one account.
                                            if (found & ccFound)
                                            {
                                                k++;
                                                DataRow new_drow = finalTable.NewRow();
                                                new_drow.ItemArray = dtJVData.Rows[i].ItemArray.Clone() as object[];
                                                finalTable.Rows.InsertAt(new_drow, k);
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    // i now points at the first non-CC line, or one past the end.
                                    // Stepping back lets the outer loop's i++ land on that line
                                    // instead of skipping it. handleCCAmt and previousGL are reset
                                    // so the next run starts clean.
                                    i--;
                                    handleCCAmt = false;
                                    previousGL = "";
                                }
                                else
                                {
                                    // A line that folded is dropped here. Everything else is
                                    // copied in its original position, including CC lines under a
                                    // line that did not fold.
                                    if (!glFound)
                                    {
                                        finalTable.ImportRow(dtJVData.Rows[i]);
                                    }
                                }
                            }

                            // The merged table replaces the built one as the result. The Total row
                            // is carried across unchanged, since merging moves amounts between
                            // lines without changing their sum.
                            dtJVData = finalTable;
                        }
                    }
                }
            }
            catch (System.Exception Exc)
            {
                // Any exception in the build, such as a missing column or grade, is logged and
                // becomes a null result. That is the same value the empty-data cases return, so
                // the return value alone can't tell them apart. Type.GetType gives the logger the
                // type named by MYNAMESPACE, or null if that name does not resolve.
                Type LogInRptBLLStatic = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Error occured while genrating JV data.", Exc, LogInRptBLLStatic, SylaTec.ExceptionHandler.ExceptionType.Error_Level_3);
                return null;
            }

            // Reached with the built or merged table, or with the bare schema when no salary
            // columns were found.
            return dtJVData;
        }
    }
}
