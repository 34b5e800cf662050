/*
 * Builds and saves one Form 16 tax record per employee for a twelve-month window, taking most
 * figures from a salary tax projection. Form16 setup flags, the filtered employee list, period
 * allowances, tax slabs and column setup are loaded once, before the employee loop. For each
 * employee, those who already have a record for the start year or have no processed salary month
 * are skipped. The rest get a projection, then slots for income, Ded.U/S deductions, viii and
 * sec88 heads and Section 10 exemptions, then tax figures, and finally a Save call. Outcomes reach
 * the caller only through the ref counters, the warning text and a false return when an exception
 * ends the batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Microsoft.VisualBasic;
using DraroTro.BO.Tax;
using DaldeNix.DAL;
using DaldeNix.DAL.Tax;
using SpinePayCommon.BO;
using DraroTro.BO;
using SylaTec;
using DraroTro.BLL;
using FarPoint.Mvc.Spread;
using SpinePayCommon.BLL;
using SpinePayCommon.DAL;

namespace DaldeNix.BLL.Tax
{
    public partial class Form16Manager
    {
        /// <summary>
        /// Returns true when the loop finishes and false when any exception is caught. The ref
        /// counters are only ever incremented, never reset, so callers must start them at zero to
        /// read totals for one run. Unless an exception ends the run, each listed employee lands in
        /// exactly one of success, failed, not processed or already existing. FromYear and
        /// FromMonth give the start month, and the end is the month before FromMonth in the next
        /// year. PrintDate and SignId are copied unchanged onto each record.
        /// </summary>
        public bool GenerateForm16_2019(FpSpread FpSpread1, StandardFilters objStandardFilters, int FromYear, int FromMonth
         , DateTime PrintDate, int SignId, ref int successCount
         , ref int failedCount, ref int notProcessCount, ref int alreadyExistCount, ref StringBuilder sbWarning)
        {
            // Both values are packed month-year keys built by CommonFunctions.MonthYear, and
            // every period lookup below takes them.
            int FromMonYear, ToMonYear;            
            // These manager and data-access objects are created once per call and reused for every
            // employee in the loop.
            EmployeeManager objEmployeeManager;
            ExpensesDB objExpensesDB;            
            SalaryMonthDB objSalaryMonthDB;
            TaxProjectionManager objTaxProjectionManager;
            AppSetUpManager objAppSetUpManager;
            ColumnSetupDB objColumnSetupDB;
            List<AppSetUp> objAppSetUpList;
            
            // Integer Form16 setup flags. Each is read with int.TryParse below, so a missing or
            // non-numeric setting ends up as 0 and the related behaviour stays off.
            int iIncRoundRs10, iTdsRndOff, iIncPrevSalForm24Q, iPrevJob, iRestrictDed80G;
            // Name of an extra empinfo column whose value becomes the Tan stored on each record.
            // It is used only when TANAsEmpCode is 1 and the name is neither blank nor "0".
            string sTANColumn = "";
            int TANAsEmpCode = 0;

            #region "Init"
            try
            {                
                // Example: FromYear 2024 and FromMonth 4 give a start key for April 2024 and an
                // end key for March 2025, a twelve-month window.
                FromMonYear = CommonFunctions.MonthYear(FromYear, FromMonth);
                ToMonYear = CommonFunctions.MonthYear(FromYear + 1, FromMonth - 1);
                
                objEmployeeManager = new EmployeeManager(objSpineUserIdentity);
                objExpensesDB = new ExpensesDB(mCompanyCode, objSpineUserIdentity);                
                objSalaryMonthDB = new SalaryMonthDB(mCompanyCode);
                objTaxProjectionManager = new TaxProjectionManager(objSpineUserIdentity);
                objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
                objColumnSetupDB = new ColumnSetupDB(mCompanyCode);

                // The caller's spread is attached to the single projection manager before the
                // loop, and that same instance then builds every employee's projection.
                objTaxProjectionManager.FpSpread1 = FpSpread1;
                // All Form16 settings come back in one list and are then looked up by key, so each
                // setting is read once per batch rather than once per employee.
                objAppSetUpList = objAppSetUpManager.GetList("Form16", false);

                iIncRoundRs10 = 0;
                // int.TryParse writes 0 to the out variable when parsing fails, so a missing or
                // non-numeric key leaves the flag at 0 just as the explicit zeroing does.
                int.TryParse(AppSetUpManager.GetSetupValue(objAppSetUpList, "IncRoundRs10"), out iIncRoundRs10);
                iTdsRndOff = 0;
                int.TryParse(AppSetUpManager.GetSetupValue(objAppSetUpList, "TdsRndOff"), out iTdsRndOff);
                iIncPrevSalForm24Q = 0;
                int.TryParse(AppSetUpManager.GetSetupValue(objAppSetUpList, "IncPrevSalForm24Q"), out iIncPrevSalForm24Q);
                iPrevJob = 0;
                int.TryParse(AppSetUpManager.GetSetupValue(objAppSetUpList, "PrevJob"), out iPrevJob);
                iRestrictDed80G = 0;
                int.TryParse(AppSetUpManager.GetSetupValue(objAppSetUpList, "RestrictDed80G"), out iRestrictDed80G);
                sTANColumn = Convert.ToString(AppSetUpManager.GetSetupValue(objAppSetUpList, "EmpTANForm16Field"));
                // Unlike the flags above, this uses Convert.ToInt32. Non-numeric text raises a
                // FormatException and ends the whole batch in the catch block with false, while a
                // null string gives 0.
                TANAsEmpCode = Convert.ToInt32(AppSetUpManager.GetSetupValue(objAppSetUpList, "EmpTANForm16"));

                // Columns requested for every employee row. emp_code, emp_name, emp_t_code,
                // do_left and do_join are all read by name inside the loop, so dropping one here
                // makes that row lookup throw.
                FilterAndFields objFilterAndFields = new FilterAndFields();
                objFilterAndFields.Filters = objStandardFilters;
                objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = "emp_code", TabName = "empinfo" });
                objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = "emp_name", TabName = "empinfo" });
                objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = "emp_t_code", TabName = "empinfo" });
                objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = "do_left", TabName = "empinfo" });
                objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = "do_join", TabName = "empinfo" });

                // One tax regime column per financial year. The loop reads exactly one of them,
                // chosen from FromYear, so supporting another year needs both a field here and a
                // matching branch below.
                objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = "Taxregime_2021", TabName = "empuserlogin" });
                objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = "Taxregime_2122", TabName = "empuserlogin" });
                objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = "Taxregime_2223", TabName = "empuserlogin" });
                objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = "Taxregime_2324", TabName = "empuserlogin" });
                objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = "Taxregime_2425", TabName = "empuserlogin" });
                objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = "Taxregime_2526", TabName = "empuserlogin" });
                objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = "Taxregime_2627", TabName = "empuserlogin" });

                // The configured TAN column is requested only under the same three conditions the
                // loop checks before reading dr[sTANColumn], so that read never targets a column
                // the query did not return.
                if (!string.IsNullOrWhiteSpace(sTANColumn) && sTANColumn != "0" && TANAsEmpCode==1)
                {
                    objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = sTANColumn, TabName = "empinfo" });
                }

                // Declared outside the loop and assigned only when FromYear is 2020 through 2026.
                // For any other year it is never assigned, and every employee is processed with
                // regime 0.
                byte TaxRegime = 0;

                objFilterAndFields.ExtraFilterCondition = new ExtraFilterCondition();
                // An extra SQL fragment is appended to the employee query so that rows whose
                // IsProfessional is 'Y' never reach the loop.
                objFilterAndFields.ExtraFilterCondition.FilterCondition = " AND empinfo.IsProfessional <> 'Y' ";

                DataTable dtAllEmployeeList = objEmployeeManager.GetList(objFilterAndFields, 0);

                // Allowance amounts for all filtered employees in the window come back in one
                // table and are matched to each employee by emp_code further down.
                DataTable dtAllAllownces = objForm16DB.GetAllownces(objStandardFilters, FromMonYear, ToMonYear);
                TaxSlabDB objTaxSlabDB = new TaxSlabDB(mCompanyCode);
                // Tax and surcharge slab lists are loaded once for the start year. The tax call
                // later passes the Surcharge-type list when TaxRegime is 1 and the Tax-type list
                // otherwise.
                List<TaxSlab> TaxSlabList = objTaxSlabDB.GetList(CommonFunctions.GetYearFromMnthYear(FromMonYear), (byte)TaxSlab.SlabType.Tax);
                List<TaxSlab> SurChargeSlabList = objTaxSlabDB.GetList(CommonFunctions.GetYearFromMnthYear(FromMonYear), (byte)TaxSlab.SlabType.Surcharge);

                // Column setup rows map setup names such as LTA and H.R.A to col_code values,
                // which are used to pull fixed exemption heads out of the exemption list.
                List<ColumnSetup> lstColumnSetup = objColumnSetupDB.GetList(false);
                TaxProjection objTaxProjection = null;

                // The header is written before the loop, and names of employees with no processed
                // month are appended under it. The header therefore appears even when no name
                // follows.
                sbWarning.AppendLine("No Process Month Employee List : ");

                #endregion

                #region "Generate Form16"
                // Reassigned to a new Form16 for each saved employee, so field values never carry
                // over from one employee to the next.
                Form16 objForm16 = null;
                // With a null table the loop is skipped, and the method returns true with all
                // counters unchanged.
                if (dtAllEmployeeList != null)
                {
                    foreach (DataRow dr in dtAllEmployeeList.Rows)
                    {
                        int iEmpCode = Convert.ToInt32(dr["emp_code"]);
                        // The emp_t_code value goes onto the nested employee object and into the
                        // warning line. The record's own Tan field gets OtherTANNo instead.
                        string EmpTANNo = Convert.ToString(dr["emp_t_code"]);
                        // Stays empty unless the TAN column setting is active; in that case the
                        // configured column supplies the value.
                        string OtherTANNo = "";
                        if (TANAsEmpCode == 1 && !string.IsNullOrWhiteSpace(sTANColumn) && sTANColumn != "0")
                        {
                            OtherTANNo = Convert.ToString(dr[sTANColumn]);
                        }

                        // Reset for every employee because the leaving-date clamp below shrinks
                        // ToMonYear. Without this reset, one leaver's last month would cut short
                        // the window of every employee processed after them.
                        ToMonYear = CommonFunctions.MonthYear(FromYear + 1, FromMonth - 1);
                        // The existence check uses the employee and the start year, so an existing
                        // record is never regenerated here. Such employees only raise
                        // alreadyExistCount.
                        if (objForm16DB.CheckIfExists(iEmpCode, CommonFunctions.GetYearFromMnthYear(FromMonYear)) == false)
                        {
                            DateTime? DateOfLeaving = null;
                            // do_left and do_join may be DBNull, and then they stay null. A null
                            // leaving date leaves the end of the window untouched.
                            if (dr["do_left"] != DBNull.Value)
                                DateOfLeaving = Convert.ToDateTime(dr["do_left"]);

                            DateTime? DateOfJoin = null;
                            if (dr["do_join"] != DBNull.Value)
                                DateOfJoin = Convert.ToDateTime(dr["do_join"]);
                            
                            // Example: FromYear 2024 reads Taxregime_2425. Conversion.Val parses
                            // the leading numeric part of the text before it is narrowed to a
                            // byte.
                            if (FromYear == 2020)
                            {
                                TaxRegime = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(dr["Taxregime_2021"])));
                            }
                            else if (FromYear == 2021)
                            {
                                TaxRegime = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(dr["Taxregime_2122"])));
                            }
                            else if (FromYear == 2022)
                            {
                                TaxRegime = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(dr["Taxregime_2223"])));
                            }
                            else if (FromYear == 2023)
                            {
                                TaxRegime = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(dr["Taxregime_2324"])));
                            }
                            else if (FromYear == 2024)
                            {
                                TaxRegime = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(dr["Taxregime_2425"])));
                            }
                            else if (FromYear == 2025)
                            {
                                TaxRegime = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(dr["Taxregime_2526"])));
                            }
                            else if (FromYear == 2026)
                            {
                                TaxRegime = Convert.ToByte(Microsoft.VisualBasic.Conversion.Val(Convert.ToString(dr["Taxregime_2627"])));
                            }

                            // Employees with no processed salary month in the window are reported
                            // as not processed and get no record.
                            int iTotalProcessedMnth = objSalaryMonthDB.GetTotalProcessedMnth(iEmpCode, FromMonYear, ToMonYear);
                            if (iTotalProcessedMnth > 0)
                            {
                                // Limits are read for the start year and then adjusted for the
                                // employee's regime. m80C from this object caps the 80C group, and
                                // m87A is passed into the tax calculation.
                                TaxLimits objTaxLimits = objExpensesDB.GetTaxLimit(CommonFunctions.GetYearFromMnthYear(FromMonYear));
                                objTaxLimits = objTaxProjectionManager.GetTaxLimitAsPerNewRegime(objTaxLimits, TaxRegime);

                                // A null projection counts the employee as failed and moves on
                                // without saving anything.
                                objTaxProjection = objTaxProjectionManager.GenerateTaxProjection_2021_NewRegime(iEmpCode, FromMonYear, ToMonYear, "M", true, false, false, false, 2);
                                if (objTaxProjection != null)
                                {
                                    // The two-digit start year and end year are joined, so April
                                    // 2024 to March 2025 gives "2425". The result is later
                                    // compared as an integer against 1718 to gate the 80G
                                    // restriction.
                                    string FinYear = CommonFunctions.GetStartDateOfMonth(FromMonYear).ToString("yy") + CommonFunctions.GetStartDateOfMonth(ToMonYear).ToString("yy");

                                    if (DateOfLeaving != null)
                                    {
                                        // For a leaver the window ends at the earlier of the
                                        // planned end and the leaving month. For example, leaving
                                        // in November 2024 moves the end from March 2025 to
                                        // November 2024, and this shorter window bounds the
                                        // expense query below.
                                        ToMonYear = Math.Min(ToMonYear, CommonFunctions.MonthYear(Convert.ToDateTime(DateOfLeaving)));
                                    }

                                    DateTime from, to;
                                    // The query range runs from the first day of the start month
                                    // to the last day of the end month, which may have been
                                    // clamped.
                                    from = new DateTime(CommonFunctions.GetYearFromMnthYear(FromMonYear), CommonFunctions.GetMnthFromMnthYear(FromMonYear), 1);
                                    to = CommonFunctions.GetLastDateOfMonth(ToMonYear);

                                    List<Expenses> lstExpenses = objExpensesDB.GetList(iEmpCode, from, to, "M");
                                    // Expenses with type "M" and type_of_payment "I" are grouped
                                    // by nar and summed, so several entries with the same
                                    // narration become one head carrying the total. A null expense
                                    // list leaves this null through the null-conditional chain.
                                    List<Expenses> lstPaidInLieu = lstExpenses?.Where(a => a.type == "M" && a.type_of_payment == "I")?.GroupBy(a => a.nar)?.Select(b => new Expenses { amt = b.Sum(a => a.amt), nar = b.Key })?.ToList();

                                    // This is the same list object, not a copy, so the NPS entry
                                    // added below also appears in lstPaidInLieu.
                                    List<Expenses> lstManualExpenses = lstPaidInLieu;

                                    // The NPS head takes its amount from NPSPFTotal in either
                                    // case, and the list is created first when no paid-in-lieu
                                    // list came back.
                                    if (objTaxProjection.sec80CCD1B > 0 || objTaxProjection.NPSPFTotal > 0)
                                    {
                                        Expenses objExpenses = new Expenses();
                                        objExpenses.amt = objTaxProjection.NPSPFTotal;
                                        objExpenses.nar = "NPS";
                                        if (lstManualExpenses == null)
                                            lstManualExpenses = new List<Expenses>();
                                        lstManualExpenses.Add(objExpenses);
                                    }

                                    objForm16 = new Form16();
                                    objForm16.emp_code = iEmpCode;
                                    objForm16.objEmployee.emp_code = iEmpCode;
                                    objForm16.objEmployee.emp_t_code = EmpTANNo;
                                    objForm16.ForYear = CommonFunctions.GetYearFromMnthYear(FromMonYear);
                                    // Gross earnings are the rounded sum of the projection's
                                    // allowance heads. The null-conditional turns a missing
                                    // AllowList into a null sum instead of an exception, and
                                    // Conversion.Val parses that text back into a number.
                                    objForm16.GrossEarning = CommonFunctions.RoundOff(Conversion.Val(objTaxProjection.AllowList?.Sum(a => a.TotalAmount).ToString()), 0);
                                    // The Form16-specific previous job salary replaces the
                                    // projection's general one. Every later previous-salary check
                                    // and TDS adjustment in this method therefore reads the Form16
                                    // figure.
                                    objTaxProjection.objPreviousJobSalary = objTaxProjection.objPreviousJobSalaryForm16;
                                    // Previous employer salary and TDS are shown only when
                                    // IncPrevSalForm24Q is 1 and PrevJob is 0. With PrevJob 1, the
                                    // previous TDS is instead moved from TdsReported to tds
                                    // further down.
                                    if (iIncPrevSalForm24Q == 1 && iPrevJob == 0 && objTaxProjection.objPreviousJobSalary != null)
                                    {
                                        // Previous salary is the rounded sum of basic, allowances,
                                        // HRA and DA from the earlier job.
                                        objForm16.PrevSal = CommonFunctions.RoundOff(objTaxProjection.objPreviousJobSalary.TotalBasic + objTaxProjection.objPreviousJobSalary.Totalallow
                                            + objTaxProjection.objPreviousJobSalary.TotalHra + objTaxProjection.objPreviousJobSalary.TotalDA, 0);
                                        objForm16.PrevTds = CommonFunctions.RoundOff(objTaxProjection.objPreviousJobSalary.Tds, 0);
                                    }
                                    objForm16.Perks = CommonFunctions.RoundOff(objTaxProjection.TotalPerks, 0);
                                    objForm16.ProfitInLieu = CommonFunctions.RoundOff(objTaxProjection.PaidInLieu, 0);
                                    // Example: GrossEarning 900000, Perks 20000 and ProfitInLieu
                                    // 30000 give gross_sal 950000.
                                    objForm16.gross_sal = objForm16.GrossEarning + objForm16.Perks + objForm16.ProfitInLieu;

                                    // The Section 10 total adds the exemption heads and the
                                    // separate Exemption figure. It runs before Exemption is
                                    // appended to ExemptionList below, so that figure is counted
                                    // only once here.
                                    objForm16.sec10 = CommonFunctions.RoundOff(objTaxProjection.ExemptionList.Sum(a => a.TotalAmount) + objTaxProjection.Exemption, 0);
                                    // Continuing the example, sec10 of 50000 gives bal1 of 900000.
                                    objForm16.bal1 = objForm16.gross_sal - objForm16.sec10;
                                    objForm16.std_ded = CommonFunctions.RoundOff(objTaxProjection.StandardDeduction, 0);
                                    objForm16.Ea = 0;
                                    objForm16.Pt = CommonFunctions.RoundOff(objTaxProjection.PTTotal, 0);
                                    // bal2 is the deduction subtotal: standard deduction, plus Ea
                                    // (always 0 here), plus professional tax from PTTotal.
                                    objForm16.bal2 = objForm16.std_ded + objForm16.Ea + objForm16.Pt;
                                    // Previous salary is added after exemptions, so sec10 never
                                    // reduces it. Example: bal1 900000, PrevSal 100000 and bal2
                                    // 52500 give bal3 947500.
                                    objForm16.bal3 = objForm16.bal1 + objForm16.PrevSal - objForm16.bal2;
                                    // Other income combines OtherInvestment with a perk amount
                                    // that CalculatePerk derives from the same expense list using
                                    // the codes "U" and "I".
                                    objForm16.IncomeReported = CommonFunctions.RoundOff(objTaxProjection.OtherInvestment + objTaxProjectionManager.CalculatePerk(lstExpenses, "U", "I", "", false), 0);                                    
                                    objForm16.Loss = CommonFunctions.RoundOff(objTaxProjection.LossFromHouseProperty, 0);
                                    // OthIncomeTotal adds the house property loss while bal4
                                    // subtracts it, so the two fields use the loss with opposite
                                    // signs.
                                    objForm16.OthIncomeTotal = objForm16.IncomeReported + objForm16.Loss;
                                    objForm16.bal4 = objForm16.bal3 + objForm16.IncomeReported - objForm16.Loss;
                                    // Clamped at zero, so income before deductions is never
                                    // negative. This also means the bal4 <= 0 test below is true
                                    // only when bal4 is exactly 0.
                                    objForm16.bal4 = objForm16.bal4 < 0 ? 0 : objForm16.bal4;
                                    
                                    objForm16.DedVI_Aname1 = "Ded.U/S 80C";
                                    // A negative 80C investment is treated as 0.
                                    objForm16.DedVI_AGramt1 = CommonFunctions.RoundOff((objTaxProjection.sec80C_Invest > 0 ? objTaxProjection.sec80C_Invest : 0), 0);
                                    objForm16.DedVI_AQuamt1 = 0;
                                    if (objForm16.bal4 <= 0)
                                    {
                                        objForm16.DedVI_Addamt1 = 0;
                                    }
                                    else
                                    {
                                        // The 80C deduction is the investment capped at the m80C
                                        // limit. Nothing is allowed when income is zero.
                                        objForm16.DedVI_Addamt1 = Math.Min(objTaxLimits.m80C, objForm16.DedVI_AGramt1);
                                    }

                                    objForm16.DedVI_Aname2 = "Ded.U/S 80CCC";
                                    objForm16.DedVI_AGramt2 = CommonFunctions.RoundOff(objTaxProjection.sec80CCC_Invest, 0);
                                    objForm16.DedVI_AQuamt2 = 0;
                                    // 80CCC gets only the room left under the shared m80C limit.
                                    // Example: limit 150000, 80C allowed 120000 and 80CCC invested
                                    // 50000; the 170000 total is not below the limit, so 80CCC
                                    // gets min(50000, 30000) = 30000.
                                    objForm16.DedVI_Addamt2 = ((objForm16.DedVI_Addamt1 + objForm16.DedVI_AGramt2) < objTaxLimits.m80C ? objForm16.DedVI_AGramt2 : Math.Min(objForm16.DedVI_AGramt2, objTaxLimits.m80C - (objForm16.DedVI_Addamt1)));

                                    objForm16.DedVI_Aname3 = "Ded.U/S 80CCD1";
                                    objForm16.DedVI_AGramt3 = CommonFunctions.RoundOff(objTaxProjection.NPSPFTotal, 0);
                                    objForm16.DedVI_AQuamt3 = 0;
                                    // 80CCD1 fills whatever room remains after 80C and 80CCC. In
                                    // the example above that room is already 0, so any
                                    // non-negative 80CCD1 amount is allowed 0.
                                    objForm16.DedVI_Addamt3 = ((objForm16.DedVI_Addamt1 + objForm16.DedVI_Addamt2 + objForm16.DedVI_AGramt3) < objTaxLimits.m80C ? objForm16.DedVI_AGramt3 : Math.Min(objForm16.DedVI_AGramt3, objTaxLimits.m80C - (objForm16.DedVI_Addamt1 + objForm16.DedVI_Addamt2)));

                                    objForm16.DedVI_Aname4 = "Ded.U/S 80CCD1B";
                                    objForm16.DedVI_AGramt4 = CommonFunctions.RoundOff(objTaxProjection.sec80CCD1B_Invest, 0);
                                    // From 80CCD1B onward, the qualifying amount is the
                                    // projection's computed deduction and the deductible amount
                                    // copies it. Limits for these sections therefore come from the
                                    // projection, not from this method.
                                    objForm16.DedVI_AQuamt4 = CommonFunctions.RoundOff(objTaxProjection.sec80CCD1B, 0);
                                    objForm16.DedVI_Addamt4 = objForm16.DedVI_AQuamt4;

                                    objForm16.DedVI_Aname5 = "Ded.U/S 80CCD2";
                                    objForm16.DedVI_AGramt5 = CommonFunctions.RoundOff(objTaxProjection.sec80CCD2_Invest, 0);
                                    objForm16.DedVI_AQuamt5 = CommonFunctions.RoundOff(objTaxProjection.sec80CCD2, 0);
                                    objForm16.DedVI_Addamt5 = objForm16.DedVI_AQuamt5;

                                    objForm16.DedVI_Aname6 = "Ded.U/S 80D";
                                    objForm16.DedVI_AGramt6 = CommonFunctions.RoundOff(objTaxProjection.sec80D_Invest, 0);
                                    objForm16.DedVI_AQuamt6 = CommonFunctions.RoundOff(objTaxProjection.sec80D, 0);
                                    objForm16.DedVI_Addamt6 = objForm16.DedVI_AQuamt6;

                                    objForm16.DedVI_Aname7 = "Ded.U/S 80E";
                                    objForm16.DedVI_AGramt7 = CommonFunctions.RoundOff(objTaxProjection.sec80E_Invest, 0);
                                    objForm16.DedVI_AQuamt7 = CommonFunctions.RoundOff(objTaxProjection.sec80E, 0);
                                    objForm16.DedVI_Addamt7 = objForm16.DedVI_AQuamt7;

                                    // Slot 8 holds 80GGC when its investment is positive and 80G
                                    // otherwise, so the two never appear together.
                                    if (objTaxProjection.sec80GGC_Invest > 0)
                                    {
                                        objForm16.Dedvi_Aname8 = "Ded.U/S 80GGC";
                                        objForm16.Dedvi_Agramt8 = CommonFunctions.RoundOff(objTaxProjection.sec80GGC_Invest, 0);
                                        objForm16.Dedvi_Aquamt8 = CommonFunctions.RoundOff(objTaxProjection.sec80GGC, 0);
                                        objForm16.Dedvi_AddAmt8 = objForm16.Dedvi_Aquamt8;
                                    }
                                    else
                                    {
                                        objForm16.Dedvi_Aname8 = "Ded.U/S 80G";
                                        objForm16.Dedvi_Agramt8 = CommonFunctions.RoundOff(objTaxProjection.sec80G_Invest, 0);
                                        objForm16.Dedvi_Aquamt8 = CommonFunctions.RoundOff(objTaxProjection.sec80G, 0);
                                        objForm16.Dedvi_AddAmt8 = objForm16.Dedvi_Aquamt8;
                                    }
                                    

                                    // Slot 9 holds 80TTB for senior or super senior citizens and
                                    // 80TTA for everyone else.
                                    if (objTaxProjection.objTaxInfo.IsSeniorCitizen || objTaxProjection.objTaxInfo.IsSuperSeniorCitizen)
                                    {
                                        objForm16.dedvi_aname9 = "Ded.U/S 80TTB";
                                        objForm16.dedvi_agramt9 = CommonFunctions.RoundOff(objTaxProjection.sec80TTB_Invest, 0);
                                        objForm16.dedvi_aquamt9 = CommonFunctions.RoundOff(objTaxProjection.sec80TTB, 0);
                                        objForm16.dedvi_addamt9 = objForm16.dedvi_aquamt9;
                                    }
                                    else
                                    {
                                        objForm16.dedvi_aname9 = "Ded.U/S 80TTA";
                                        objForm16.dedvi_agramt9 = CommonFunctions.RoundOff(objTaxProjection.sec80TTA_Invest, 0);
                                        objForm16.dedvi_aquamt9 = CommonFunctions.RoundOff(objTaxProjection.sec80TTA, 0);
                                        objForm16.dedvi_addamt9 = objForm16.dedvi_aquamt9;
                                    }

                                    // Slots 10 to 17 are always filled, each with a fixed label,
                                    // even when their amounts are 0.
                                    objForm16.dedvi_aname10 = "Ded.U/S 80CCG";
                                    objForm16.dedvi_agramt10 = CommonFunctions.RoundOff(objTaxProjection.sec80CCG_Invest, 0);
                                    objForm16.dedvi_aquamt10 = CommonFunctions.RoundOff(objTaxProjection.sec80CCG, 0);                                    
                                    objForm16.dedvi_addamt10 = objForm16.dedvi_aquamt10;

                                    objForm16.dedvi_aname11 = "Ded.U/S 80EE";
                                    objForm16.dedvi_agramt11 = CommonFunctions.RoundOff(objTaxProjection.sec80EE_Invest, 0);
                                    objForm16.dedvi_aquamt11 = CommonFunctions.RoundOff(objTaxProjection.sec80EE, 0);                                    
                                    objForm16.dedvi_addamt11 = objForm16.dedvi_aquamt11;

                                    objForm16.dedvi_aname12 = "Ded.U/S 80U";
                                    objForm16.dedvi_agramt12 = CommonFunctions.RoundOff(objTaxProjection.sec80U_Invest, 0);
                                    objForm16.dedvi_aquamt12 = CommonFunctions.RoundOff(objTaxProjection.sec80U, 0);                                    
                                    objForm16.dedvi_addamt12 = objForm16.dedvi_aquamt12;

                                    objForm16.dedvi_aname13 = "Ded.U/S 80DDB";
                                    objForm16.dedvi_agramt13 = CommonFunctions.RoundOff(objTaxProjection.sec80DDB_Invest, 0);
                                    objForm16.dedvi_aquamt13 = CommonFunctions.RoundOff(objTaxProjection.sec80DDB, 0);                                    
                                    objForm16.dedvi_addamt13 = objForm16.dedvi_aquamt13;

                                    objForm16.dedvi_aname14 = "Ded.U/S 80GG";
                                    objForm16.dedvi_agramt14 = CommonFunctions.RoundOff(objTaxProjection.sec80GG_Invest, 0);
                                    objForm16.dedvi_aquamt14 = CommonFunctions.RoundOff(objTaxProjection.sec80GG, 0);                                    
                                    objForm16.dedvi_addamt14 = objForm16.dedvi_aquamt14;

                                    objForm16.dedvi_aname15 = "Ded.U/S 80DD";
                                    objForm16.dedvi_agramt15 = CommonFunctions.RoundOff(objTaxProjection.sec80DD_Invest, 0);
                                    objForm16.dedvi_aquamt15 = CommonFunctions.RoundOff(objTaxProjection.sec80DD, 0);                                    
                                    objForm16.dedvi_addamt15 = objForm16.dedvi_aquamt15;

                                    objForm16.dedvi_aname16 = "Ded U/S 80EEA";
                                    objForm16.dedvi_agramt16 = CommonFunctions.RoundOff(objTaxProjection.sec80EEA_Invest, 0);
                                    objForm16.dedvi_aquamt16 = CommonFunctions.RoundOff(objTaxProjection.sec80EEA, 0);                                    
                                    objForm16.dedvi_addamt16 = objForm16.dedvi_aquamt16;

                                    objForm16.dedvi_aname17 = "Ded U/S 80EEB";
                                    objForm16.dedvi_agramt17 = CommonFunctions.RoundOff(objTaxProjection.sec80EEB_Invest, 0);
                                    objForm16.dedvi_aquamt17 = CommonFunctions.RoundOff(objTaxProjection.sec80EEB, 0);                                    
                                    objForm16.dedvi_addamt17 = objForm16.dedvi_aquamt17;

                                    // The first allowance row for this employee is used. With no
                                    // matching row, FirstOrDefault returns 0 for the double.
                                    objForm16.amt_allowance = dtAllAllownces.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == objForm16.emp_code).Select(x => Conversion.Val(Convert.ToString(x["allownces"]))).FirstOrDefault();

                                    // HeadCnt counts filled head slots so that manual expenses
                                    // continue after the housing loan and provident fund heads.
                                    // Example: when both are present they fill slots 1 and 2, and
                                    // the first manual expense lands in slot 3.
                                    int HeadCnt = 0;
                                    if (objTaxProjection.HousingLoan > 0)
                                    {
                                        objForm16.viiianame1 = "Housing Loan Repayment";
                                        objForm16.viiigramt1 = CommonFunctions.RoundOff(objTaxProjection.HousingLoan, 0);
                                        objForm16.viiiquamt1 = objForm16.viiigramt1;
                                        HeadCnt += 1;
                                    }

                                    if (objTaxProjection.PFTotal > 0)
                                    {
                                        // Provident fund takes slot 1 only when there is no
                                        // housing loan head, and slot 2 otherwise.
                                        if (HeadCnt == 0)
                                        {
                                            objForm16.viiianame1 = "Provident Fund";
                                            objForm16.viiigramt1 = CommonFunctions.RoundOff(objTaxProjection.PFTotal, 0);
                                            objForm16.viiiquamt1 = objForm16.viiigramt1;
                                        }
                                        else
                                        {
                                            objForm16.viiianame2 = "Provident Fund";
                                            objForm16.viiigramt2 = CommonFunctions.RoundOff(objTaxProjection.PFTotal, 0);
                                            objForm16.viiiquamt2 = objForm16.viiigramt2;
                                        }
                                        HeadCnt += 1;
                                    }


                                    if (lstManualExpenses != null)
                                    {
                                        foreach (Expenses objExpenses in lstManualExpenses)
                                        {
                                            // Counts 1 to 5 fill the viii fields and 6 and 7 fill
                                            // the sec88 fields. From the eighth head on the switch
                                            // has no case, so those heads are left off the record.
                                            // Narrations are cut to 15 characters.
                                            HeadCnt += 1;
                                            switch (HeadCnt)
                                            {
                                                case 1:
                                                    objForm16.viiianame1 = (objExpenses.nar.Length > 15 ? objExpenses.nar.Substring(0, 15) : objExpenses.nar);
                                                    objForm16.viiigramt1 = CommonFunctions.RoundOff(objExpenses.amt, 0);
                                                    objForm16.viiiquamt1 = objForm16.viiigramt1;
                                                    break;

                                                case 2:
                                                    objForm16.viiianame2 = (objExpenses.nar.Length > 15 ? objExpenses.nar.Substring(0, 15) : objExpenses.nar);
                                                    objForm16.viiigramt2 = CommonFunctions.RoundOff(objExpenses.amt, 0);
                                                    objForm16.viiiquamt2 = objForm16.viiigramt2;
                                                    break;

                                                case 3:
                                                    objForm16.viiianame3 = (objExpenses.nar.Length > 15 ? objExpenses.nar.Substring(0, 15) : objExpenses.nar);
                                                    objForm16.viiigramt3 = CommonFunctions.RoundOff(objExpenses.amt, 0);
                                                    objForm16.viiiquamt3 = objForm16.viiigramt3;
                                                    break;

                                                case 4:
                                                    objForm16.viiianame4 = (objExpenses.nar.Length > 15 ? objExpenses.nar.Substring(0, 15) : objExpenses.nar);
                                                    objForm16.viiigramt4 = CommonFunctions.RoundOff(objExpenses.amt, 0);
                                                    objForm16.viiiquamt4 = objForm16.viiigramt4;
                                                    break;

                                                case 5:
                                                    objForm16.viiianame5 = (objExpenses.nar.Length > 15 ? objExpenses.nar.Substring(0, 15) : objExpenses.nar);
                                                    objForm16.viiigramt5 = CommonFunctions.RoundOff(objExpenses.amt, 0);
                                                    objForm16.viiiquamt5 = objForm16.viiigramt5;
                                                    break;

                                                case 6:
                                                    objForm16.sec88aname1 = (objExpenses.nar.Length > 15 ? objExpenses.nar.Substring(0, 15) : objExpenses.nar);
                                                    objForm16.sec88gramt1 = CommonFunctions.RoundOff(objExpenses.amt, 0);
                                                    objForm16.sec88quamt1 = objForm16.sec88gramt1;
                                                    break;

                                                case 7:
                                                    objForm16.sec88aname2 = (objExpenses.nar.Length > 15 ? objExpenses.nar.Substring(0, 15) : objExpenses.nar);
                                                    objForm16.sec88gramt2 = CommonFunctions.RoundOff(objExpenses.amt, 0);
                                                    objForm16.sec88quamt2 = objForm16.sec88gramt2;
                                                    break;
                                            }
                                        }
                                    }
                                    
                                    // When no seventh head filled sec88aname2 and it is still
                                    // empty, that slot shows 80CCC with the projection's sec80CCC
                                    // value.
                                    if (objForm16.sec88aname2 == string.Empty)
                                    {
                                        objForm16.sec88aname2 = "Ded.U/S 80CCC";
                                        objForm16.sec88gramt2 = CommonFunctions.RoundOff(objTaxProjection.sec80CCC, 0);
                                        objForm16.sec88quamt2 = objForm16.sec88gramt2;
                                    }

                                    //  Grand Total
                                    objForm16.viiigrtot = objForm16.viiigramt1 + objForm16.viiigramt2 + objForm16.viiigramt3 + objForm16.viiigramt4
                                            + objForm16.viiigramt5 + objForm16.sec88gramt1 + objForm16.sec88gramt2;

                                    // Totals of slots 10 to 17 for the gross, qualifying and
                                    // deductible columns. Slots 1 to 9 are not part of these sums.
                                    objForm16.bal5_OtherGra = objForm16.dedvi_agramt10 + objForm16.dedvi_agramt11 + objForm16.dedvi_agramt12
                                        + objForm16.dedvi_agramt13 + objForm16.dedvi_agramt14 + objForm16.dedvi_agramt15
                                        + objForm16.dedvi_agramt16 + objForm16.dedvi_agramt17;
                                    objForm16.bal5_OtherQua = objForm16.dedvi_aquamt10 + objForm16.dedvi_aquamt11 + objForm16.dedvi_aquamt12
                                        + objForm16.dedvi_aquamt13 + objForm16.dedvi_aquamt14 + objForm16.dedvi_aquamt15
                                        + objForm16.dedvi_aquamt16 + objForm16.dedvi_aquamt17;
                                    objForm16.bal5_OtherDed = objForm16.dedvi_addamt10 + objForm16.dedvi_addamt11 + objForm16.dedvi_addamt12
                                        + objForm16.dedvi_addamt13 + objForm16.dedvi_addamt14 + objForm16.dedvi_addamt15
                                        + objForm16.dedvi_addamt16 + objForm16.dedvi_addamt17;

                                    double dblTotalAmt;
                                    // Sum of deductible amounts before any 80G restriction, so it
                                    // still contains the unrestricted 80G amount in slot 8.
                                    dblTotalAmt = objForm16.DedVI_Addamt1 + objForm16.DedVI_Addamt2 + objForm16.DedVI_Addamt3
                                            + objForm16.DedVI_Addamt4 + objForm16.DedVI_Addamt5 + objForm16.DedVI_Addamt6 + objForm16.DedVI_Addamt7
                                            + objForm16.Dedvi_AddAmt8 + objForm16.dedvi_addamt9
                                            + objForm16.dedvi_addamt10 + objForm16.dedvi_addamt11 + objForm16.dedvi_addamt12 + objForm16.dedvi_addamt13
                                            + objForm16.dedvi_addamt14 + objForm16.dedvi_addamt15 + objForm16.dedvi_addamt16 + objForm16.dedvi_addamt17;

                                    // The 10 percent cap on 80G applies only when all of these
                                    // hold: slot 8 holds 80G, its gross is positive,
                                    // RestrictDed80G is 1, and FinYear is 1718 or later as a
                                    // number.
                                    if (objTaxProjection.sec80GGC_Invest <= 0 && iRestrictDed80G == 1 && objForm16.Dedvi_Agramt8 > 0 && Convert.ToInt32(FinYear) >= Convert.ToInt32("1718"))
                                    {
                                        // In the 80G case slot 8 already equals RoundOff(sec80G),
                                        // so adding it back removes 80G from dblTotalAmt and
                                        // leaves income net of all other deductions. Example: bal4
                                        // 600000, dblTotalAmt 150000 and sec80G 20000 give 470000;
                                        // ten percent is 47000, less 0.49 before rounding; the min
                                        // with sec80G keeps 20000.
                                        double dblAllowedAmt = objForm16.bal4 - dblTotalAmt + CommonFunctions.RoundOff(objTaxProjection.sec80G, 0);
                                        dblAllowedAmt = CommonFunctions.RoundOff(((dblAllowedAmt * 10) / 100) - 0.49, 0);
                                        dblAllowedAmt = Math.Min(dblAllowedAmt, objTaxProjection.sec80G);

                                        objForm16.Dedvi_Aquamt8 = dblAllowedAmt;
                                        objForm16.Dedvi_AddAmt8 = dblAllowedAmt;
                                    }

                                    // Recomputed after the 80G cap so that the restricted slot 8
                                    // value is the one counted. Reusing dblTotalAmt here would
                                    // keep the uncapped 80G.
                                    objForm16.bal5 = objForm16.DedVI_Addamt1 + objForm16.DedVI_Addamt2 + objForm16.DedVI_Addamt3
                                            + objForm16.DedVI_Addamt4 + objForm16.DedVI_Addamt5 + objForm16.DedVI_Addamt6 + objForm16.DedVI_Addamt7
                                            + objForm16.Dedvi_AddAmt8 + objForm16.dedvi_addamt9 + objForm16.dedvi_addamt10 + objForm16.dedvi_addamt11
                                            + objForm16.dedvi_addamt12 + objForm16.dedvi_addamt13 + objForm16.dedvi_addamt14 + objForm16.dedvi_addamt15
                                            + objForm16.dedvi_addamt16 + objForm16.dedvi_addamt17;

                                    // Deductions are capped at income. Since bal4 is at least 0,
                                    // this keeps TotalIncome from going negative.
                                    if (objForm16.bal5 > objForm16.bal4)
                                    {
                                        objForm16.bal5 = objForm16.bal4;
                                    }
                                    /*    Exemption U/S 10 */

                                    if (objTaxProjection.Exemption > 0)
                                    {
                                        // Appending here changes the projection's own list. sec10
                                        // was computed earlier, so this only makes the amount
                                        // visible as an exemption head.
                                        HeadList objHeadList = new HeadList();
                                        objHeadList.col_name = "Other Exemption";
                                        objHeadList.TotalAmount = objTaxProjection.Exemption;
                                        objTaxProjection.ExemptionList.Add(objHeadList);
                                    }

                                    // This is the same reference as ExemptionList. It becomes a
                                    // filtered copy only if the fixed-column list below is
                                    // non-null.
                                    List<HeadList> lstExemptionList = objTaxProjection.ExemptionList;

                                    // Collects the col_code of each configured fixed exemption,
                                    // comma-separated, so that those heads can be excluded from
                                    // the numbered slots.
                                    StringBuilder sbConstCol = new StringBuilder();
                                    // Each fixed exemption sums every list entry with its col_code
                                    // into its own field. A setup name with no col_code leaves
                                    // that field untouched and keeps its heads in the generic
                                    // list.
                                    String LTA_COLCODE = lstColumnSetup.Where(b => b.SetupName == "LTA").FirstOrDefault()?.col_code;
                                    if (!string.IsNullOrEmpty(LTA_COLCODE))
                                    {
                                        objForm16.LTA_Exem = CommonFunctions.RoundOff(objTaxProjection.ExemptionList.Where(a => a.col_code == LTA_COLCODE).Sum(c => c.TotalAmount), 0);
                                        sbConstCol.Append(LTA_COLCODE);
                                        sbConstCol.Append(",");
                                    }
                                    String GRATUITY_COLCODE = lstColumnSetup.Where(b => b.SetupName == "Gratuity_Form16").FirstOrDefault()?.col_code;
                                    if (!string.IsNullOrEmpty(GRATUITY_COLCODE))
                                    {
                                        objForm16.Gratuity_Exem = CommonFunctions.RoundOff(objTaxProjection.ExemptionList.Where(a => a.col_code == GRATUITY_COLCODE).Sum(c => c.TotalAmount), 0);
                                        sbConstCol.Append(GRATUITY_COLCODE);
                                        sbConstCol.Append(",");
                                    }
                                    String PENSION_COLCODE = lstColumnSetup.Where(b => b.SetupName == "Pension_Form16").FirstOrDefault()?.col_code;
                                    if (!string.IsNullOrEmpty(PENSION_COLCODE))
                                    {
                                        objForm16.Pension_Exem = CommonFunctions.RoundOff(objTaxProjection.ExemptionList.Where(a => a.col_code == PENSION_COLCODE).Sum(c => c.TotalAmount), 0);
                                        sbConstCol.Append(PENSION_COLCODE);
                                        sbConstCol.Append(",");
                                    }
                                    String LEAVEENCH_COLCODE = lstColumnSetup.Where(b => b.SetupName == "LeaveEnch_Form16").FirstOrDefault()?.col_code;
                                    if (!string.IsNullOrEmpty(LEAVEENCH_COLCODE))
                                    {
                                        objForm16.LeaveEnch_Exem = CommonFunctions.RoundOff(objTaxProjection.ExemptionList.Where(a => a.col_code == LEAVEENCH_COLCODE).Sum(c => c.TotalAmount), 0);
                                        sbConstCol.Append(LEAVEENCH_COLCODE);
                                        sbConstCol.Append(",");
                                    }
                                    String HRA_COLCODE = lstColumnSetup.Where(b => b.SetupName == "H.R.A").FirstOrDefault()?.col_code;
                                    if (!string.IsNullOrEmpty(HRA_COLCODE))
                                    {
                                        objForm16.HRA_Exem = CommonFunctions.RoundOff(objTaxProjection.ExemptionList.Where(a => a.col_code == HRA_COLCODE).Sum(c => c.TotalAmount), 0);
                                        sbConstCol.Append(HRA_COLCODE);
                                        sbConstCol.Append(",");
                                    }

                                    // The trailing comma is trimmed before the text is split into
                                    // codes.
                                    List<string> lstConstColCode = CsharpHelper.ConvertToListString(sbConstCol.ToString().TrimEnd(','));
                                    if (lstConstColCode != null)
                                    {
                                        // Heads whose col_code matches any fixed column are
                                        // removed, leaving only the other exemptions for the
                                        // numbered slots.
                                        lstExemptionList = objTaxProjection.ExemptionList.Where(a => !lstConstColCode.Exists(b => b == a.col_code)).ToList();
                                    }

                                    if (lstExemptionList != null)
                                    {
                                        // The counter is reused from the viii heads and reset so
                                        // that exemption slots start at 1.
                                        HeadCnt = 0;
                                        foreach (HeadList objHeadList in lstExemptionList)
                                        {
                                            HeadCnt += 1;
                                            // Only the first five remaining heads get a named
                                            // slot, each prefixed with "# " and cut to 18
                                            // characters.
                                            switch (HeadCnt)
                                            {
                                                case 1:
                                                    objForm16.Exe_Name1 = "# " + (objHeadList.col_name.Length > 18 ? objHeadList.col_name.Substring(0, 18) : objHeadList.col_name);
                                                    objForm16.Exe_Amt1 = CommonFunctions.RoundOff(objHeadList.TotalAmount, 0);
                                                    break;

                                                case 2:
                                                    objForm16.Exe_Name2 = "# " + (objHeadList.col_name.Length > 18 ? objHeadList.col_name.Substring(0, 18) : objHeadList.col_name);
                                                    objForm16.Exe_Amt2 = CommonFunctions.RoundOff(objHeadList.TotalAmount, 0);
                                                    break;

                                                case 3:
                                                    objForm16.Exe_Name3 = "# " + (objHeadList.col_name.Length > 18 ? objHeadList.col_name.Substring(0, 18) : objHeadList.col_name);
                                                    objForm16.Exe_Amt3 = CommonFunctions.RoundOff(objHeadList.TotalAmount, 0);
                                                    break;

                                                case 4:
                                                    objForm16.Exe_Name4 = "# " + (objHeadList.col_name.Length > 18 ? objHeadList.col_name.Substring(0, 18) : objHeadList.col_name);
                                                    objForm16.Exe_Amt4 = CommonFunctions.RoundOff(objHeadList.TotalAmount, 0);
                                                    break;

                                                case 5:
                                                    objForm16.Exe_Name5 = "# " + (objHeadList.col_name.Length > 18 ? objHeadList.col_name.Substring(0, 18) : objHeadList.col_name);
                                                    objForm16.Exe_Amt5 = CommonFunctions.RoundOff(objHeadList.TotalAmount, 0);
                                                    break;
                                            }
                                        }

                                        // Sums every remaining head, including those past the
                                        // fifth slot, so it can exceed Exe_Amt1 through Exe_Amt5
                                        // added together.
                                        objForm16.sec10_OtherExem = CommonFunctions.RoundOff(lstExemptionList.Sum(a => a.TotalAmount), 0);
                                    }

                                    // Example: bal4 947500 and bal5 150000 give TotalIncome
                                    // 797500, before the optional roundRupee step controlled by
                                    // IncRoundRs10.
                                    objForm16.TotalIncome = objForm16.bal4 - objForm16.bal5;
                                    if (iIncRoundRs10 != 0)
                                    {
                                        objForm16.TotalIncome = CommonFunctions.roundRupee(objForm16.TotalIncome, iIncRoundRs10);
                                    }

                                    IncomeTaxComp objIncomeTaxComp = null;
                                    // From 2025 the 2025-26 routine receives the whole tax info
                                    // object. Earlier years pass the woman, senior, super senior
                                    // and NRI flags one by one. Both calls get the m87A limit and
                                    // the regime.
                                    if (objForm16.ForYear >= 2025)
                                    {
                                        objIncomeTaxComp = objTaxProjectionManager.CalculateIncomeTax_2025_26(objForm16.TotalIncome, TaxRegime == 1 ? SurChargeSlabList : TaxSlabList, objTaxProjection.objTaxInfo, FromMonYear, 0, 0, objTaxLimits.m87A, TaxRegime);
                                    }
                                    else
                                    {                                        
                                        objIncomeTaxComp = objTaxProjectionManager.CalculateIncomeTax(objForm16.TotalIncome, TaxRegime == 1 ? SurChargeSlabList : TaxSlabList, objTaxProjection.objTaxInfo.IsWoman
                                             , objTaxProjection.objTaxInfo.IsSeniorCitizen
                                             , objTaxProjection.objTaxInfo.IsSuperSeniorCitizen
                                             , objTaxProjection.objTaxInfo.IsNRI
                                             , FromMonYear, 0, 0, objTaxLimits.m87A, TaxRegime);
                                    }
                                    
                                    // Tax, surcharge, cess and rebate come from the full-income
                                    // computation. When previous salary is included, Tax,
                                    // SurCharge and Cess are replaced further down.
                                    objForm16.Tax = CommonFunctions.RoundOff(objIncomeTaxComp.TaxAmt, 0);
                                    objForm16.SurCharge = CommonFunctions.RoundOff(objIncomeTaxComp.SurchargeAmt, 0);
                                    objForm16.Cess = CommonFunctions.RoundOff(objIncomeTaxComp.TotalCessAmt, 0);
                                    objForm16.D88 = CommonFunctions.RoundOff(objIncomeTaxComp.RebateAmt, 0);
                                    // Section 89 relief comes straight from the projection and is
                                    // subtracted from the payable amount below.
                                    objForm16.sec89 = CommonFunctions.RoundOff(objTaxProjection.ReliefSec89, 0);

                                    objForm16.agg_reb_ref = CommonFunctions.RoundOff(objForm16.viiiretot, 0) + CommonFunctions.RoundOff(objForm16.B88, 0) + CommonFunctions.RoundOff(objForm16.C88, 0);
                                    // TDS reported on other income. With PrevJob 1, the previous
                                    // employer's TDS is taken out here and added to tds instead.
                                    objForm16.TdsReported = CommonFunctions.RoundOff(objTaxProjection.TDSOnOtherIncome, 0);
                                    if (iPrevJob == 1 && objTaxProjection.objPreviousJobSalary != null)
                                    {
                                        objForm16.TdsReported = objForm16.TdsReported - CommonFunctions.RoundOff(objTaxProjection.objPreviousJobSalary.Tds, 0);
                                    }

                                    // Rounded TCS from the projection. It is subtracted from the
                                    // payable amount only for regime 1 from 2024 onward.
                                    objForm16.TaxCollectedAtSourceTCS = CommonFunctions.RoundOff(objTaxProjection.TaxCollectedAtSourceTCS,0);

                                    // Example: a total payable of 60000 and sec89 of 5000 give
                                    // 55000. For regime 1 from 2024 onward, TDS reported of 3000
                                    // and TCS of 2000 bring it down to 50000.
                                    objForm16.tax_payable = CommonFunctions.RoundOff(objIncomeTaxComp.TotalTaxPayableAmt, 0) - objForm16.sec89;
                                    if (TaxRegime == 1 && objForm16.ForYear >= 2024)
                                    {
                                        objForm16.tax_payable = objForm16.tax_payable - (objForm16.TdsReported + objForm16.TaxCollectedAtSourceTCS);
                                    }

                                    // Optional rounding of the payable amount by TdsRndOff,
                                    // applied after all subtractions.
                                    if (iTdsRndOff != 0)
                                    {
                                        objForm16.tax_payable = CommonFunctions.roundRupee(objForm16.tax_payable, iTdsRndOff);
                                    }

                                    // TDS deducted in the projection. Previous employer TDS is
                                    // added to it further down only when PrevJob is 1.
                                    objForm16.tds = objTaxProjection.TDSDeducted;
                                    objForm16.prk_loan_int = CommonFunctions.RoundOff(objTaxProjection.LoanPerk, 0);
                                    objForm16.prk_accomodation = CommonFunctions.RoundOff(objTaxProjection.AccommodationPerk, 0);

                                    // The car perk is the sum of the vehicle components and
                                    // employer-paid car expense, less the part the employee paid.
                                    objForm16.prk_car = CommonFunctions.RoundOff(objTaxProjection.VehiclePerk + objTaxProjection.SmallCar + objTaxProjection.BigCar
                                                        + objTaxProjection.OtherVehicle + objTaxProjection.CarExpenseByEmployer - objTaxProjection.CarExpenseByEmployee, 0);

                                    objForm16.prk_NPSPF = CommonFunctions.RoundOff(objTaxProjection.ActualNPSPF_Cont_Add, 0);
                                    
                                    DateTime tDate = default(DateTime);
                                    // A window starting in April is treated as a financial year
                                    // and any other start month as a calendar year. ReturnPeriod
                                    // returns the start date and sets tDate to the end through the
                                    // ref argument.
                                    CommonFunctions.YearPatternType YType = (FromMonth == 4) ? CommonFunctions.YearPatternType.Financial : CommonFunctions.YearPatternType.Calendar;
                                    DateTime fDateToReturn = CommonFunctions.ReturnPeriod(YType, CommonFunctions.GetYearFromMnthYear(FromMonYear), ref tDate);
                                    
                                    // The record starts at the joining date when that falls on or
                                    // after the period start. A null join date makes the lifted
                                    // comparison false, so the period start is used.
                                    objForm16.FromDate = DateOfJoin >= fDateToReturn ? Convert.ToDateTime(DateOfJoin) : fDateToReturn;
                                    objForm16.ToDate = tDate;
                                    
                                    objForm16.dt = PrintDate;                                    
                                    objForm16.TdsPaidByEmpr = CommonFunctions.RoundOff(objTaxProjection.TDSByEmployer, 0);
                                    objForm16.form16aa = 0;
                                    objForm16.TaxableLTA = CommonFunctions.RoundOff(objTaxProjection.TaxableLTA, 0);
                                    objForm16.AccomodationSalary = CommonFunctions.RoundOff(objTaxProjection.AccomodationSalary, 0);

                                    // When previous salary is included, tax is recomputed on
                                    // TotalIncome less PrevSal. The full-income figures move to
                                    // the WithPrev fields, and Tax, SurCharge and Cess take the
                                    // figures that exclude the previous salary.
                                    IncomeTaxComp objPrevJobIncomeTaxComp = new IncomeTaxComp();
                                    if (iIncPrevSalForm24Q == 1 && iPrevJob == 0 && objTaxProjection.objPreviousJobSalary != null)
                                    {
                                        if (objForm16.ForYear >= 2025)
                                        {
                                            objPrevJobIncomeTaxComp = objTaxProjectionManager.CalculateIncomeTax_2025_26((objForm16.TotalIncome - objForm16.PrevSal),
                                                TaxRegime == 1 ? SurChargeSlabList : TaxSlabList, objTaxProjection.objTaxInfo, FromMonYear, 0, 0, objTaxLimits.m87A, TaxRegime);
                                        }
                                        else
                                        {
                                            objPrevJobIncomeTaxComp = objTaxProjectionManager.CalculateIncomeTax((objForm16.TotalIncome - objForm16.PrevSal),
                                              TaxRegime == 1 ? SurChargeSlabList : TaxSlabList
                                              , objTaxProjection.objTaxInfo.IsWoman
                                              , objTaxProjection.objTaxInfo.IsSeniorCitizen
                                              , objTaxProjection.objTaxInfo.IsSuperSeniorCitizen
                                              , objTaxProjection.objTaxInfo.IsNRI
                                              , FromMonYear, 0, 0, objTaxLimits.m87A, TaxRegime);
                                        }
                                        

                                        objForm16.TaxWithPrev = CommonFunctions.RoundOff(objIncomeTaxComp.TaxAmt, 0);
                                        objForm16.SurchargeWithPrev = CommonFunctions.RoundOff(objIncomeTaxComp.SurchargeAmt, 0);
                                        objForm16.CessWithPrev = CommonFunctions.RoundOff(objIncomeTaxComp.CessAmt, 0);

                                        objForm16.Tax = CommonFunctions.RoundOff(objPrevJobIncomeTaxComp.TaxAmt, 0);
                                        objForm16.SurCharge = CommonFunctions.RoundOff(objPrevJobIncomeTaxComp.SurchargeAmt, 0);
                                        objForm16.Cess = CommonFunctions.RoundOff(objPrevJobIncomeTaxComp.CessAmt, 0);
                                    }
                                    else
                                    {
                                        // Zeroed so that a record outside the previous-salary mode
                                        // never shows previous salary, previous TDS or WithPrev
                                        // tax figures.
                                        objForm16.PrevSal = 0;
                                        objForm16.PrevTds = 0;

                                        objForm16.TaxWithPrev = 0;
                                        objForm16.SurchargeWithPrev = 0;
                                        objForm16.CessWithPrev = 0;
                                    }
                                    // With PrevJob 1, the previous employer's TDS is added to tds,
                                    // matching its removal from TdsReported above.
                                    if (iPrevJob == 1 && objTaxProjection.objPreviousJobSalary != null)
                                    {
                                        objForm16.tds = objForm16.tds + CommonFunctions.RoundOff(objTaxProjection.objPreviousJobSalary.Tds, 0);
                                    }

                                    objForm16.SignId = SignId;
                                    objForm16.IsNew = 1;
                                    // The record's Tan is OtherTANNo rather than emp_t_code, so it
                                    // stays empty unless the configured TAN column is active.
                                    objForm16.Tan = OtherTANNo;
                                    
                                    // An empty status string counts as success and any other text
                                    // as failure. Either way the loop goes on to the next
                                    // employee.
                                    string sSaveStatus = Save(objForm16);
                                    
                                    if (sSaveStatus == string.Empty)
                                        successCount += 1;
                                    else
                                        failedCount += 1;
                                    
                                }
                                else
                                {
                                    // A null projection is counted as failed, and no record is
                                    // saved for this employee.
                                    failedCount += 1;
                                    continue;
                                }

                            }
                            else
                            {
                                // The warning line pairs emp_t_code with the employee name, under
                                // the header written before the loop.
                                sbWarning.AppendLine(EmpTANNo + "-" + Convert.ToString(dr["emp_name"]));
                                notProcessCount += 1;
                                continue;
                            }
                        }
                        else
                        {
                            // Employees who already have a record for the start year are only
                            // counted.
                            alreadyExistCount += 1;
                            continue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole batch here. Counters already incremented keep their
                // values in the ref parameters, and the method returns false.
                ExceptionHandler.ExceptionLog("Failed to generate Form 16.", ex, Type.GetType(MYNAMESPACE), ExceptionHandler.ExceptionType.OpError);
                return false;
            }
            #endregion

            return true;
        }        
    }    
}
