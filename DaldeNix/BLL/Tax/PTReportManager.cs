/*
 * Builds the PT report tables from salary slab definitions and per-employee salary data for one
 * period. The grade-wise and state-wise methods first load the period's employee list through
 * GetEmployeeList. They then query the report writer once per employee for that employee's slab
 * deduction column and base column. AddSlabValueColumns copies those two values into PTSlabBase
 * and PTSlabDed, and all employees are merged into one table. Each method then builds one output
 * row per slab and sums the deductions and headcount of the employees that match each row.
 * GetSlabReportData only lists slab definitions with readable names, GetMonthYear returns the slab
 * store's list for fixed arguments, and every public method logs an exception and returns null
 * instead of throwing.
 */
using Data = System.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using SylaTec;
using DaldeNix.DAL;
using DaldeNix.DAL.ReportWriter;
using SpinePayCommon.BO;
using DraroTro.BO;
using DraroTro.DAL;

namespace DaldeNix.BLL.Tax
{
    /// <summary>
    /// Holds one user's identity and the decrypted company code for its lifetime. Each report call
    /// creates the slab, grade, state and salary-column DB objects it needs anew, overwriting
    /// whatever an earlier call left in those fields.
    /// </summary>
    public class PTReportManager
    {
          /// <summary>
          /// Resolved with Type.GetType in every catch block to give the exception logger a type.
          /// </summary>
          private const string MYNAMESPACE = "DaldeNix.BLL.Tax.PTReport";
        public static string MODULENAME = "PT Report";

        // CompanyCode is required to track database
        private SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Created once in the constructor and reused for the employee list and for every
        /// per-employee salary query.
        /// </summary>
        private ReportWriterDB objReportWriterDB = null;
        /// <summary>
        /// This field and the other DB fields below are replaced at the start of each report method
        /// that uses them.
        /// </summary>
        private SlabMastDB objSlabMastDB = null;
        private GradeDB objGradeDB = null;
        private StateDB objStateDB = null;
        /// <summary>
        /// Decrypted in the constructor; every DB object created by this class receives it.
        /// </summary>
        private string mCompanyCode = string.Empty;
        private SalaryColumnDB objSalaryColumnDB = null;

        /// <summary>
        /// The identity must carry an encrypted CompanyCode. It is decrypted with the key from
        /// GlobalFunctions.getHashKey, and the result is handed to the ReportWriterDB created here.
        /// </summary>
        public PTReportManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objReportWriterDB = new ReportWriterDB(mCompanyCode);
        }
       
        /// <summary>
        /// Returns one row per slab found for the period and the filtered states and grades. Each
        /// row holds the state name from the filters, the grade name, the slab bounds, frmla and
        /// frmla_02, and the total deduction and headcount of matching employees. Returns null when
        /// the slab list is null or on any exception. errMsg is only filled through
        /// GetEmployeeList.
        /// </summary>
        public Data.DataTable GetGradeWisePTReportData(DraroTro.BO.StandardFilters objStandardFilters, Int32 mnth_year, ref string errMsg)
        {
            try
            {
                Data.DataTable dtEmployeeList = null;
                Data.DataTable dtemployee = null;
                Data.DataTable dtEmployeeSalary = null;
                Data.DataTable dtAllSalary = new Data.DataTable();
                objSlabMastDB = new SlabMastDB(mCompanyCode);
                objGradeDB = new GradeDB(mCompanyCode, objSpineUserIdentity);
                List<PageField> lstPageField = new List<PageField>();
                // Full grade list, used only to turn each slab's grade id into its display name.
                List<Grade> lstGrade = objGradeDB.GetList();
                dtEmployeeList = GetEmployeeList(objStandardFilters, mnth_year, ref errMsg);
                
                List<Int32> stateIds = null;
                List<Int32> gradeIds = null;
                // StateID and GradeID are comma-style lists turned into ints by
                // CsharpHelper.ConvertToListInt; when a filter is empty, null is passed for it to
                // the slab query instead.
                if (!string.IsNullOrEmpty(objStandardFilters.StateID))
                {
                    stateIds = new List<Int32>();
                    stateIds = CsharpHelper.ConvertToListInt(objStandardFilters.StateID);
                }
                if (!string.IsNullOrEmpty(objStandardFilters.GradeID))
                {
                    gradeIds = new List<Int32>();
                    gradeIds = CsharpHelper.ConvertToListInt(objStandardFilters.GradeID);
                }
                string stateName = "";
                // Empty string and false are passed here; GetSlabReportData makes the same call
                // with a caller-given column instead of the empty string.
                List<DraroTro.BO.Salary.SlabMast> lstSlabMast = objSlabMastDB.GetList(mnth_year, stateIds, gradeIds, "", false);

                // Must be read before the employee loop, because the loop reassigns
                // objStandardFilters; read afterwards, it would come from the last per-employee
                // filter.
                stateName = objStandardFilters.StateName;
                if (lstSlabMast != null)
                {
                    // One GetReportWriter call per employee, so N listed employees mean N salary
                    // queries, each adding that employee's rows to dtAllSalary.
                    foreach (Data.DataRow dremployee in dtEmployeeList.Rows)
                    {
                        lstPageField = new List<PageField>();
                        int employeecode = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dremployee["emp_code"] + string.Empty));
                        // The deduction column (for_col) and the base column (calc_on) come from
                        // the first slab of the employee's grade, so every slab of one grade is
                        // read with those two fields. An employee whose grade has no slab gets
                        // null here and is skipped.
                        string column = Convert.ToString(lstSlabMast.Where(x => x.objGrade.GradeId == Convert.ToInt32(dremployee["Grade_Id"])).FirstOrDefault()?.for_col);
                        string calc_ondb = Convert.ToString(lstSlabMast.Where(x => x.objGrade.GradeId == Convert.ToInt32(dremployee["Grade_Id"])).FirstOrDefault()?.calc_on);
                        if (string.IsNullOrEmpty(column) && string.IsNullOrEmpty(column))
                            continue;

                        // Adding a field after the DEDSAL and VARSAL entries would change which
                        // values AddSlabValueColumns copies.
                        lstPageField.Add(new PageField { FieldName = "emp_code", TabName = "empinfo.M" });
                        lstPageField.Add(new PageField { FieldName = "GradeId", TabName = "empgrade.M" });
                        lstPageField.Add(new PageField { FieldName = column, TabName = "DEDSAL.S" });
                        lstPageField.Add(new PageField { FieldName = calc_ondb, TabName = "VARSAL.S" }); 
                        // A fresh filter holding only this employee's code. The caller's state and
                        // grade filters therefore don't reach the salary query, and the parameter
                        // keeps this object for the rest of the method.
                        objStandardFilters = new DraroTro.BO.StandardFilters();
                        objStandardFilters.EmployeeID = Convert.ToString(dremployee["emp_code"]);
                        // From and to periods are both mnth_year, so only that one period's salary
                        // is returned.
                        dtEmployeeSalary = objReportWriterDB.GetReportWriter(lstPageField, objStandardFilters, objSpineUserIdentity, null, null, mnth_year, mnth_year);
                        // Grades with different for_col or calc_on fields can yield result columns
                        // with different names; the two fixed names give every merged row the same
                        // pair of columns to read.
                        AddSlabValueColumns(dtEmployeeSalary);

                        // Without primary keys, Merge appends this table's rows and adds any
                        // columns dtAllSalary does not have yet.
                        dtAllSalary.Merge(dtEmployeeSalary);
                    }
                    if (lstSlabMast != null)
                    {
                        dtemployee = null;
                        dtemployee = new Data.DataTable();
                        dtemployee.Columns.Add("State");
                        dtemployee.Columns.Add("Grade");
                        dtemployee.Columns.Add("FromSal");
                        dtemployee.Columns.Add("ToSal");
                        dtemployee.Columns.Add("DedAmt");
                        dtemployee.Columns.Add("FebAmt");
                        dtemployee.Columns.Add("TotalAmt");
                        dtemployee.Columns.Add("Count");
                        dtemployee.Columns.Add("GradeId");

                        // One row is added per pass, so output row i always belongs to slab i.
                        for (int i = 0; i < lstSlabMast.Count; i++)
                        {
                            dtemployee.Rows.Add(new object[] { "" });
                            dtemployee.Rows[i]["State"] = stateName;
                            // Null when the slab's grade id is missing from the grade list.
                            string grade = lstGrade.Where(x => x.GradeId == lstSlabMast[i].objGrade.GradeId).FirstOrDefault()?.grade;
                            dtemployee.Rows[i]["Grade"] = grade;
                            dtemployee.Rows[i]["FromSal"] = lstSlabMast[i].sal_from;
                            dtemployee.Rows[i]["ToSal"] = lstSlabMast[i].sal_to;
                            dtemployee.Rows[i]["DedAmt"] = lstSlabMast[i].frmla;
                            dtemployee.Rows[i]["FebAmt"] = lstSlabMast[i].frmla_02;
                            dtemployee.Rows[i]["GradeId"] = lstSlabMast[i].objGrade.GradeId;
                            double totalAmt = 0;
                            int count = 0;
                            // Example: a grade 4 slab from 7501 to 10000, matched against grade 4
                            // employees with base 8000 and deduction 175, base 9500 and deduction
                            // 0, and base 12000 and deduction 200, gives TotalAmt 175 and Count 1.
                            for (Int32 t = 0; t < dtAllSalary.Rows.Count; t++)
                            {
                                double fromSal = Convert.ToDouble(dtemployee.Rows[i]["FromSal"]);
                                double toSal = Convert.ToDouble(dtemployee.Rows[i]["ToSal"]);
                                int slabGradeId = Convert.ToInt32(dtemployee.Rows[i]["GradeId"]);
                                // GradeId is the empgrade.M field requested in each per-employee
                                // query.
                                int empGradeId = Convert.ToInt32(dtAllSalary.Rows[t]["GradeId"]);
                                // The salary base is read from the last column of each employee's
                                // own table and the deducted amount from the one before it. This relies on the report writer
                                // returning columns in the order the page fields were added: the
                                // VARSAL field last and the DEDSAL field second to last.
                                double emp = Convert.ToDouble(dtAllSalary.Rows[t]["PTSlabBase"]);
                                // Only employees with a positive deduction are counted. Both
                                // salary bounds are inclusive here, so a salary exactly equal to
                                // FromSal or ToSal falls into that slab of its grade.
                                double filter = Convert.ToDouble(dtAllSalary.Rows[t]["PTSlabDed"]);
                                if (emp >= fromSal && emp <= toSal && filter > 0 && slabGradeId == empGradeId)
                                {
                                    totalAmt += filter;
                                    count++;
                                }
                            }
                            dtemployee.Rows[i]["TotalAmt"] = totalAmt;
                            dtemployee.Rows[i]["Count"] = count;
                        }  
                    }
                }
                // Null when the slab list was null.
                return dtemployee;
            }
            catch (Exception ex)
            {
                Type objMyType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch PT Report Data .", ex, objMyType, SylaTec.ExceptionHandler.ExceptionType.DB);

                return null;
            }
        }
        /// <summary>
        /// Lays out the slab rows of one grade for the period and totals, for each row, the
        /// employees whose deduction equals the amount that slab expects for their sex. For states
        /// whose name contains maharashtra, extra women-only rows are inserted when women fall in
        /// the 7501–10000 band, or, from period 202304 on, in the 10001–25000 band. The arrear
        /// option that reaches each salary query is the one carried on objStandardFilters. Returns
        /// null on a null slab list or any exception.
        /// </summary>
        public Data.DataTable GetStateWisePTReportData(DraroTro.BO.StandardFilters objStandardFilters, Int32 mnth_year, ref string errMsg, bool IncludeArrearInPTReport = false)
        {
            try
            {
                #region Declaration
               
                Data.DataTable dtEmployeeList = null;
                Data.DataTable dtemployee = null;
                Data.DataTable dtEmployeeSalary = null;
                Data.DataTable dtAllSalary = new Data.DataTable();
                objSlabMastDB = new SlabMastDB(mCompanyCode);
                objGradeDB = new GradeDB(mCompanyCode, objSpineUserIdentity);
                List<Int32> stateIds = null;
                List<Int32> gradeIds = null;
                #endregion Declaration
                List<PageField> lstPageField = new List<PageField>();
                dtEmployeeList = GetEmployeeList(objStandardFilters, mnth_year, ref errMsg);
                if (!string.IsNullOrEmpty(objStandardFilters.StateID))
                {
                    stateIds = new List<Int32>();
                    stateIds = CsharpHelper.ConvertToListInt(objStandardFilters.StateID);
                }
                if (!string.IsNullOrEmpty(objStandardFilters.GradeID))
                {
                    gradeIds = new List<Int32>();
                    gradeIds = CsharpHelper.ConvertToListInt(objStandardFilters.GradeID);
                }
                else
                {
                    // Without a grade filter, the slab query is limited to the grades present in
                    // the employee list. The Grade_Id column must hold Int32 values for
                    // Field<Int32>.
                    gradeIds = dtEmployeeList.AsEnumerable().Select(x => x.Field<Int32>("Grade_Id")).Distinct().ToList<Int32>();
                }
                string stateName = "";
                List<DraroTro.BO.Salary.SlabMast> lstSlabMast = objSlabMastDB.GetList(mnth_year, stateIds, gradeIds, "", false);

                // Taken before the loop below replaces objStandardFilters with per-employee
                // filters.
                stateName = objStandardFilters.StateName;
                string columnName = "";
                string calc_onField = "";
                if (lstSlabMast != null)
                {
                    
                    foreach (Data.DataRow dremployee in dtEmployeeList.Rows)
                    {
                        lstPageField = new List<PageField>();
                        int employeecode = Convert.ToInt32(Microsoft.VisualBasic.Conversion.Val(dremployee["emp_code"] + string.Empty));
                        string column = Convert.ToString(lstSlabMast.Where(x => x.objGrade.GradeId == Convert.ToInt32(dremployee["Grade_Id"])).FirstOrDefault()?.for_col);
                        string calc_ondb = Convert.ToString(lstSlabMast.Where(x => x.objGrade.GradeId == Convert.ToInt32(dremployee["Grade_Id"])).FirstOrDefault()?.calc_on);
                        columnName = column;
                        calc_onField = calc_ondb;

                       
                        if (string.IsNullOrEmpty(column) && string.IsNullOrEmpty(column))
                            continue;

                        lstPageField.Add(new PageField { FieldName = "emp_code", TabName = "empinfo.M" });
                        // sex lets the totals pick men's or women's amounts. It sits before the
                        // two slab fields so that those stay last.
                        lstPageField.Add(new PageField { FieldName = "sex", TabName = "empinfo.M" });
                        lstPageField.Add(new PageField { FieldName = "GradeId", TabName = "empgrade.M" });
                        lstPageField.Add(new PageField { FieldName = column, TabName = "DEDSAL.S" });
                        lstPageField.Add(new PageField { FieldName = calc_ondb, TabName = "VARSAL.S" });

                        // Read from the current filter object and copied into the new one, so the
                        // caller's setting reaches every employee's query, not only the first.
                        bool IncludesArrearInPTReport = objStandardFilters.IncludeArrearInPTReport;
                        objStandardFilters = new DraroTro.BO.StandardFilters { EmployeeID = Convert.ToString(dremployee["emp_code"]), IncludeArrearInPTReport= IncludesArrearInPTReport };
                        dtEmployeeSalary = objReportWriterDB.GetReportWriter(lstPageField, objStandardFilters, objSpineUserIdentity, null, null, mnth_year, mnth_year);
                        AddSlabValueColumns(dtEmployeeSalary);

                        dtAllSalary.Merge(dtEmployeeSalary);
                    }
                    if (lstSlabMast != null)
                    {
                        // mnth_year needs at least six digits; characters 4–5 give the month, so a
                        // value ending in 07 selects frmla_07 and frmla_W_07. A shorter value
                        // makes Substring throw, and the catch turns that into a null result.
                        string frmla_suf = "frmla_" + Convert.ToString(mnth_year).Substring(4, 2);
                        string frmla_W_suf = "frmla_W_" + Convert.ToString(mnth_year).Substring(4, 2);
                        dtemployee = null;
                        dtemployee = new Data.DataTable();
                        dtemployee.Columns.Add("State");
                        dtemployee.Columns.Add("FromSal");
                        dtemployee.Columns.Add("ToSal");
                        dtemployee.Columns.Add("DedAmt");
                        dtemployee.Columns.Add("FebAmt");
                        dtemployee.Columns.Add("DedAmt_W");
                        dtemployee.Columns.Add("FebAmt_W");
                        // These two column names depend on mnth_year and are read back through
                        // frmla_suf and frmla_W_suf.
                        dtemployee.Columns.Add(frmla_suf);
                        dtemployee.Columns.Add(frmla_W_suf);
                        dtemployee.Columns.Add("TotalAmt");
                        dtemployee.Columns.Add("Count");
                        dtemployee.Columns.Add("GradeId");
                        // First throws on an empty slab list, which returns null through the
                        // catch. Only the leading run of slabs sharing the first slab's grade is
                        // laid out, because the loop stops at the first slab of another grade.
                        int gradeid = lstSlabMast.First().objGrade.GradeId;
                         calc_onField = lstSlabMast.First().calc_on;
                          // Counts inserted women-only rows, so slab i is written to output row i
                          // + rowOffset.
                          int rowOffset = 0;
                          // Small state counter. A value of 1 asks for the first women-only row
                          // before the current slab and 3 for the second. It advances when such a
                          // row is inserted, or when the next slab's upper bound reaches maxToSal.
                          int slabIncrease = 0;
                          int femaleCount = 0;

                        // Bounds of the two women-only bands, matching the ranges written into
                        // those rows' State labels.
                        double maxFromSal = 7501;
                        double maxToSal = 10000;
                        double maxFromSal2 = 10001;
                        double maxToSal2 = 25000;
                        if (dtAllSalary != null && dtAllSalary.Rows.Count>0)
                        {
                            // Counts employees with sex F whose base lies in the first band, or in
                            // the second band from period 202304 on. Val reads a blank or
                            // non-numeric base as 0 instead of throwing. A zero count suppresses
                            // both the women-only rows and their separate totals.
                            femaleCount = dtAllSalary.AsEnumerable()
                            .Where(x => ((Microsoft.VisualBasic.Conversion.Val(x["PTSlabBase"]+string.Empty) >= maxFromSal && Microsoft.VisualBasic.Conversion.Val(x["PTSlabBase"] + string.Empty) <= maxToSal) 
                                || (mnth_year  >= 202304 && Microsoft.VisualBasic.Conversion.Val(x["PTSlabBase"] + string.Empty) >= maxFromSal2 && Microsoft.VisualBasic.Conversion.Val(x["PTSlabBase"] + string.Empty) <= maxToSal2)) && Convert.ToString(x["sex"]+string.Empty) == "F").Count();
                        }
                        // Trace for a maharashtra state with women in the bands, a period of at
                        // least 202304, and slabs 0–7500, 7501–10000 and 10001–25000 of one grade.
                        // Pass i=0 fills row 0 and sets slabIncrease to 1, because slab 1 reaches
                        // 10000. Pass i=1 inserts women-only row 1 and steps back. Pass i=1 fills
                        // row 2 from slab 1 and sets slabIncrease to 3. Pass i=2 inserts
                        // women-only row 3, and a repeated pass i=2 fills row 4.
                        for (int i = 0; i < lstSlabMast.Count; i++)
                        {
                            if (lstSlabMast[i].objGrade.GradeId == gradeid)
                            {
                                // A row is added on every pass, including a pass that inserts a
                                // women-only row and then repeats the same slab.
                                dtemployee.Rows.Add(new object[] { "" });
                                
                                // slabIncrease can only first reach 1 while rowOffset is still 0,
                                // so Rows[i] here is the row just added.
                                if (slabIncrease == 1 && femaleCount > 0 && stateName.ToLower().Contains("maharashtra"))
                                {
                                    dtemployee.Rows[i]["State"] = stateName + " (Exceed 7500 but not Exceed 10000 - Female)";
                                    dtemployee.Rows[i]["FromSal"] = maxFromSal;
                                    dtemployee.Rows[i]["ToSal"] = maxToSal;
                                    // Men's amounts are zero on this row. The women's amounts come
                                    // from slab i, which the next pass writes again as a normal
                                    // row.
                                    dtemployee.Rows[i]["DedAmt"] =0;
                                    dtemployee.Rows[i]["FebAmt"] =0;
                                    dtemployee.Rows[i]["DedAmt_W"] = lstSlabMast[i].frmla_W;
                                    dtemployee.Rows[i]["FebAmt_W"] = lstSlabMast[i].frmla_W_02;
                                    // Reflection reads the month-specific property by the name
                                    // built from mnth_year. If no such property exists,
                                    // GetProperty returns null and the call throws.
                                    dtemployee.Rows[i][frmla_suf] = lstSlabMast[i].GetType().GetProperty(frmla_suf).GetValue(lstSlabMast[i]); ;
                                    dtemployee.Rows[i][frmla_W_suf] = lstSlabMast[i].GetType().GetProperty(frmla_W_suf).GetValue(lstSlabMast[i]); ;
                                    dtemployee.Rows[i]["GradeId"] = lstSlabMast[i].objGrade.GradeId;  // Grade 1 Repeating 
                                    // Stepping i back makes the for loop revisit this slab, which
                                    // is then written one row further down.
                                    i--;
                                    rowOffset++;
                                    slabIncrease++;


                                }
                                else if (slabIncrease == 3 && femaleCount > 0 && mnth_year >= 202304 && stateName.ToLower().Contains("maharashtra"))
                                {
                                    // Reached only once slabIncrease is 3, after the first
                                    // inserted row, so rowOffset is 1 and row i + 1 is the row
                                    // just added.
                                    dtemployee.Rows[i+rowOffset]["State"] = stateName + " (From 10001 To 25000 - Female)";
                                    dtemployee.Rows[i + rowOffset]["FromSal"] = maxFromSal2;
                                    dtemployee.Rows[i + rowOffset]["ToSal"] = maxToSal2;
                                    dtemployee.Rows[i + rowOffset]["DedAmt"] = 0;
                                    dtemployee.Rows[i + rowOffset]["FebAmt"] = 0;
                                    dtemployee.Rows[i + rowOffset]["DedAmt_W"] = lstSlabMast[i].frmla_W;
                                    dtemployee.Rows[i + rowOffset]["FebAmt_W"] = lstSlabMast[i].frmla_W_02;
                                    dtemployee.Rows[i + rowOffset][frmla_suf] = lstSlabMast[i].GetType().GetProperty(frmla_suf).GetValue(lstSlabMast[i]); ;
                                    dtemployee.Rows[i + rowOffset][frmla_W_suf] = lstSlabMast[i].GetType().GetProperty(frmla_W_suf).GetValue(lstSlabMast[i]); ;
                                    dtemployee.Rows[i + rowOffset]["GradeId"] = lstSlabMast[i].objGrade.GradeId;  // Grade 1 Repeating 
                                    i--;
                                    rowOffset++;
                                    slabIncrease++;


                                }
                                else
                                {
                                    // Ordinary slab row: men's and women's amounts for the slab,
                                    // plus both month-specific amounts.
                                    dtemployee.Rows[i + rowOffset]["State"] = stateName;
                                    dtemployee.Rows[i + rowOffset]["FromSal"] = lstSlabMast[i].sal_from;
                                    dtemployee.Rows[i + rowOffset]["ToSal"] = lstSlabMast[i].sal_to;
                                    dtemployee.Rows[i + rowOffset]["DedAmt"] = lstSlabMast[i].frmla;
                                    dtemployee.Rows[i + rowOffset]["FebAmt"] = lstSlabMast[i].frmla_02;
                                    dtemployee.Rows[i + rowOffset]["DedAmt_W"] = lstSlabMast[i].frmla_W;
                                    dtemployee.Rows[i + rowOffset]["FebAmt_W"] = lstSlabMast[i].frmla_W_02;
                                    dtemployee.Rows[i + rowOffset][frmla_suf] = lstSlabMast[i].GetType().GetProperty(frmla_suf).GetValue(lstSlabMast[i]); ;
                                    dtemployee.Rows[i + rowOffset][frmla_W_suf] = lstSlabMast[i].GetType().GetProperty(frmla_W_suf).GetValue(lstSlabMast[i]); ;
                                    dtemployee.Rows[i + rowOffset]["GradeId"] = lstSlabMast[i].objGrade.GradeId;

                                    // Looks ahead at the next slab. Once its upper bound reaches
                                    // maxToSal, the next pass may insert a women-only row in front
                                    // of it.
                                    if (i + 1 < lstSlabMast.Count)
                                    {
                                        double toSalary = lstSlabMast[i + 1].sal_to;
                                        if (toSalary >= maxToSal)
                                            slabIncrease++;
                                    }
                                   
                                }
                            }
                            else
                                break;
                        }
                        // Every output row, women-only rows included, is checked against all
                        // merged employee rows.
                        for (Int32 t = 0; t < dtemployee.Rows.Count; t++)
                        {
                            double totalAmt = 0;
                            int count = 0;
                            int femaleCount1 = 0;
                            int femaleCount2 = 0;
                            double femaleAmt1 = 0;
                            double femaleAmt2 = 0;


                            // Bounds of the current output row; for women-only rows these are the
                            // band limits set above.
                            double fromSal = Convert.ToDouble(dtemployee.Rows[t]["FromSal"]);
                            double toSal = Convert.ToDouble(dtemployee.Rows[t]["ToSal"]);
                            if (dtAllSalary != null && dtAllSalary.Rows.Count > 0)
                            {
                              
                                for (Int32 h = 0; h < dtAllSalary.Rows.Count; h++)
                                {
                                   
                                    string sex = Convert.ToString(dtAllSalary.Rows[h]["sex"] + string.Empty);
                                    // Sex M expects DedAmt plus the month column; any other value,
                                    // blank included, expects DedAmt_W plus the women's month
                                    // column. Example: DedAmt 175 with a month amount of 125
                                    // expects a deduction of 300 from a man.
                                    double P_frmla = sex == "M" ? Convert.ToDouble(dtemployee.Rows[t]["DedAmt"]) + Convert.ToDouble(dtemployee.Rows[t][frmla_suf]) : Convert.ToDouble(dtemployee.Rows[t]["DedAmt_W"]) + Convert.ToDouble(dtemployee.Rows[t][frmla_W_suf]);
                                    int emp_grade_id= Convert.ToInt32(dtAllSalary.Rows[h]["GradeId"]);
                                    int gn_grade_id = Convert.ToInt32(lstSlabMast.Where(x => x.objGrade.GradeId == emp_grade_id).FirstOrDefault()?.objGrade.GradeId);
                                    
                                    // In the state-wise report the salary bounds are inclusive.
                                    double emp = Convert.ToDouble(dtAllSalary.Rows[h]["PTSlabBase"]);
                                    double filter = Convert.ToDouble(dtAllSalary.Rows[h]["PTSlabDed"]);
                                    // The women-only bands are tested first. A woman matching them
                                    // is left out of the general totals of every row, even a
                                    // normal slab row whose bounds contain her base. The exact
                                    // equality with P_frmla means a deduction that differs from
                                    // the expected amount in any way is not counted.
                                    if (emp >= maxFromSal && emp <= maxToSal && filter == P_frmla && (femaleCount > 0 && sex == "F" && stateName.ToLower().Contains("maharashtra")))
                                    {
                                        femaleAmt1 += filter;
                                        femaleCount1++;
                                    }
                                    else if (mnth_year >= 202304 && emp >= maxFromSal2 && emp <= maxToSal2 && filter == P_frmla && (femaleCount > 0 && sex == "F" && stateName.ToLower().Contains("maharashtra")))
                                    {
                                        femaleAmt2 += filter;
                                        femaleCount2++;
                                    }
                                    else if (emp >= fromSal && emp <= toSal && filter == P_frmla )
                                    {
                                        totalAmt += filter;
                                        count++;
                                    }
                                }
                            }
                            // Only rows 1 and 3 show the women-only sums, the positions where the
                            // layout loop inserts those rows. Every other row shows the general
                            // sums.
                            if (t == 1 && fromSal >= maxFromSal && toSal <= maxToSal && femaleCount>0 && femaleCount1 > 0)
                            {
                                dtemployee.Rows[t]["TotalAmt"] = femaleAmt1;
                                dtemployee.Rows[t]["Count"] = femaleCount1;
                            }
                            else if (t == 3 && fromSal >= maxFromSal2 && toSal <= maxToSal2 && femaleCount > 0 && femaleCount2 > 0)
                            {
                                dtemployee.Rows[t]["TotalAmt"] = femaleAmt2;
                                dtemployee.Rows[t]["Count"] = femaleCount2;
                            }
                            else
                            {
                                dtemployee.Rows[t]["TotalAmt"] = totalAmt;
                                dtemployee.Rows[t]["Count"] = count;
                            }
                            
                        }
                    }

                }
                // Null when the slab list was null. With no employees, the rows are still produced
                // with zero totals.
                return dtemployee;
            }
            catch (Exception ex)
            {
                Type objMyType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch PT Report Data .", ex, objMyType, SylaTec.ExceptionHandler.ExceptionType.DB);

                return null;
            }
        }
        /// <summary>
        /// Lists the slab definitions for the period, the state and grade filters and SlabColumn
        /// without reading any employee data. Each slab gets one row with state, grade and
        /// salary-column names looked up and the amount for each of the twelve months. Returns null
        /// on a null slab list or any exception.
        /// </summary>
        public Data.DataTable GetSlabReportData(DraroTro.BO.StandardFilters objStandardFilters, Int32 mnth_year,string SlabColumn, ref string errMsg)
        {
            try
            {
                Data.DataTable dtemployee = null;
                List<PageField> lstPageField = new List<PageField>();
                objSlabMastDB = new SlabMastDB(mCompanyCode);
                objSalaryColumnDB = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);
                objGradeDB = new GradeDB(mCompanyCode, objSpineUserIdentity);
                objStateDB = new StateDB(mCompanyCode);
                List<Int32> stateIds = null;
                List<Int32> gradeIds = null;
                // These full lists are loaded once and searched for each slab; an id missing from
                // a list leaves that name cell without a value.
                List<DraroTro.BO.Salary.SalaryColumn> lstSalaryColumn = objSalaryColumnDB.GetList();
                List<Grade> lstGrade = objGradeDB.GetList();
                List<State> lstState = objStateDB.GetList();
                if (!string.IsNullOrEmpty(objStandardFilters.StateID))
                {
                    stateIds = new List<Int32>();
                    stateIds = CsharpHelper.ConvertToListInt(objStandardFilters.StateID);
                }
                if (!string.IsNullOrEmpty(objStandardFilters.GradeID))
                {
                    gradeIds = new List<Int32>();
                    gradeIds = CsharpHelper.ConvertToListInt(objStandardFilters.GradeID);
                }
                List<DraroTro.BO.Salary.SlabMast> lstSlabMast = objSlabMastDB.GetList(mnth_year, stateIds, gradeIds, SlabColumn, false);
                if (lstSlabMast != null)
                {
                    dtemployee = null;
                    dtemployee = new Data.DataTable();
                    dtemployee.Columns.Add("State");
                    dtemployee.Columns.Add("Grade");
                    dtemployee.Columns.Add("MonthYear");
                    dtemployee.Columns.Add("Column");
                    dtemployee.Columns.Add("FromSal");
                    dtemployee.Columns.Add("ToSal");
                    dtemployee.Columns.Add("DedAmt");
                    dtemployee.Columns.Add("WomAmt");
                    dtemployee.Columns.Add("Jan");
                    dtemployee.Columns.Add("Feb");
                    dtemployee.Columns.Add("Mar");
                    dtemployee.Columns.Add("Apr");
                    dtemployee.Columns.Add("May");
                    dtemployee.Columns.Add("Jun");
                    dtemployee.Columns.Add("Jul");
                    dtemployee.Columns.Add("Aug");
                    dtemployee.Columns.Add("Sep");
                    dtemployee.Columns.Add("Oct");
                    dtemployee.Columns.Add("Nov");
                    dtemployee.Columns.Add("Dec");
                    dtemployee.Columns.Add("CalculateOn");

                    for (Int32 i = 0; i < lstSlabMast.Count; i++)
                    {
                        dtemployee.Rows.Add(new object[] { "" });
                        string state = lstState.Where(x => x.State_ID == lstSlabMast[i].objState.State_ID).FirstOrDefault()?.State_name;
                        dtemployee.Rows[i]["State"] = state;
                        string grade = lstGrade.Where(x => x.GradeId == lstSlabMast[i].objGrade.GradeId).FirstOrDefault()?.grade;
                        dtemployee.Rows[i]["Grade"] = grade;
                        // Formats the slab's own mnth_yr with the MMM pattern rather than the
                        // requested period.
                        string monthYear = CommonFunctions.GetMonthYearName(lstSlabMast[i].mnth_yr, "MMM");
                        dtemployee.Rows[i]["MonthYear"] = monthYear;
                        // for_col is matched against col_code to show the salary column's display
                        // name.
                        string column = lstSalaryColumn.Where(x => x.col_code == lstSlabMast[i].for_col).FirstOrDefault()?.col_name;
                        dtemployee.Rows[i]["Column"] = column;
                        dtemployee.Rows[i]["FromSal"] = lstSlabMast[i].sal_from;
                        dtemployee.Rows[i]["ToSal"] = lstSlabMast[i].sal_to;
                        dtemployee.Rows[i]["DedAmt"] = lstSlabMast[i].frmla;
                        // frmla_W is the women's amount that the state-wise report uses for non-M
                        // employees.
                        dtemployee.Rows[i]["WomAmt"] = lstSlabMast[i].frmla_W;
                        dtemployee.Rows[i]["Jan"] = lstSlabMast[i].frmla_01;
                        dtemployee.Rows[i]["Feb"] = lstSlabMast[i].frmla_02;
                        dtemployee.Rows[i]["Mar"] = lstSlabMast[i].frmla_03;
                        dtemployee.Rows[i]["Apr"] = lstSlabMast[i].frmla_04;
                        dtemployee.Rows[i]["May"] = lstSlabMast[i].frmla_05;
                        dtemployee.Rows[i]["Jun"] = lstSlabMast[i].frmla_06;
                        dtemployee.Rows[i]["Jul"] = lstSlabMast[i].frmla_07;
                        dtemployee.Rows[i]["Aug"] = lstSlabMast[i].frmla_08;
                        dtemployee.Rows[i]["Sep"] = lstSlabMast[i].frmla_09;
                        dtemployee.Rows[i]["Oct"] = lstSlabMast[i].frmla_10;
                        dtemployee.Rows[i]["Nov"] = lstSlabMast[i].frmla_11;
                        dtemployee.Rows[i]["Dec"] = lstSlabMast[i].frmla_12;
                        // calc_on is the base column code that the other reports request from
                        // VARSAL.
                        dtemployee.Rows[i]["CalculateOn"] = lstSlabMast[i].calc_on;
                    }
                }
                return dtemployee;
            }
            catch (Exception ex)
            {
                Type objMyType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Slab Report Data .", ex, objMyType, SylaTec.ExceptionHandler.ExceptionType.DB);

                return null;
            }
        }
        /// <summary>
        /// Asks the report writer for emp_code, GradeId and State_ID for the single period
        /// mnth_year. GradeId is captioned Grade_Id, the name the report methods read. The caller's
        /// standard filters are applied, plus extra conditions on the branch state and LAB_FLAG.
        /// </summary>
        private Data.DataTable GetEmployeeList(DraroTro.BO.StandardFilters objStandardFilters, Int32 mnth_year, ref string errMsg)
        {
            Data.DataTable dtemployee = null;
            List<PageField> lstPageField = new List<PageField>();
            ReportFilters objReportFilters = new ReportFilters();
            lstPageField.Add(new PageField { FieldName = "emp_code", FieldCaption = "emp_code", TabName = "empinfo" });
            lstPageField.Add(new PageField { FieldName = "GradeId", FieldCaption = "Grade_Id", TabName = "empgrade" });
            lstPageField.Add(new PageField { FieldName = "State_ID", FieldCaption = "State_ID", TabName = "StateMast" });
            objReportFilters.fromMnth_year = mnth_year;
            objReportFilters.toMnth_year = mnth_year;
            objReportFilters.payMode = "All";
            // Inclusive amounts only. The arrear and supplementary flags below are all off, and
            // pay mode is All.
            objReportFilters.InclusiveAmt = true;
            objReportFilters.ExclusiveAmt = false;
            objReportFilters.ArrearsPaidIn = false;
            objReportFilters.ArrearsAdjustIn = false;
            objReportFilters.Supplementary = false;
            objReportFilters.SupplementaryFnF = false;
            objReportFilters.DailySupplementary = false;
            // Master data defaults to the latest record; BasedOnMasterActual on the caller's
            // filters switches to the actual one.
            objReportFilters.BaseOnMasterLatest = true;
            objReportFilters.BaseOnMasterActual = false;

            if (objStandardFilters != null)
            {
                if (objStandardFilters.BasedOnMasterActual)
                {
                    objReportFilters.BaseOnMasterLatest = false;
                    objReportFilters.BaseOnMasterActual = true;
                }
            }

            objReportFilters.EmpFreeze_UnFreeze = string.Empty;
            FilterAndFields objFilterAndFields = new FilterAndFields();
            objFilterAndFields.Filters = objStandardFilters;
            objFilterAndFields.PageFieldList = lstPageField;
            objFilterAndFields.ReportFilters = objReportFilters;
            // Val turns StateID into a number, so an empty StateID becomes STATE_ID = 0.
            // InvariantCulture keeps the number's text free of culture-specific separators.
            objFilterAndFields.ExtraFilterCondition.FilterCondition = " and EMPBRANCH.STATE_ID = " + Microsoft.VisualBasic.Conversion.Val(objStandardFilters.StateID + string.Empty).ToString(CultureInfo.InvariantCulture);
            // Appended after the state condition; every listed employee must have LAB_FLAG = 1.
            objFilterAndFields.ExtraFilterCondition.FilterCondition += " and empinfo.LAB_FLAG = 1 ";
            // errMsg is passed by reference here, which is how the public methods' errMsg gets
            // filled.
            dtemployee = objReportWriterDB.GetReportWriterData(objFilterAndFields, objSpineUserIdentity, ref errMsg);
            return dtemployee;
        }
        /// <summary>
        /// Copies the last column (salary base) and the one before it (deducted amount) of one
        /// employee's salary table into named columns, so they survive merging.
        /// </summary>
        private static void AddSlabValueColumns(Data.DataTable dtSalary)
        {
            // Indexes are taken before the two new columns are added; afterwards, Count - 1 would
            // point at PTSlabDed itself. A table that has rows but fewer than two columns makes
            // dedIndex negative, and the copy throws.
            int baseIndex = dtSalary.Columns.Count - 1;
            int dedIndex = dtSalary.Columns.Count - 2;
            // Typed object so the copied values keep whatever type the report writer returned.
            dtSalary.Columns.Add("PTSlabBase", typeof(object));
            dtSalary.Columns.Add("PTSlabDed", typeof(object));
            foreach (Data.DataRow dr in dtSalary.Rows)
            {
                dr["PTSlabBase"] = dr[baseIndex];
                dr["PTSlabDed"] = dr[dedIndex];
            }
        }
        /// <summary>
        /// Returns the slab store's list for arguments 0 and false, or null after logging an
        /// exception; the empty list created first is replaced by that result.
        /// </summary>
        public List<DraroTro.BO.Salary.SlabMast> GetMonthYear()
        {
            try
            {
                List<DraroTro.BO.Salary.SlabMast> lstSlabMast = new List<DraroTro.BO.Salary.SlabMast>();
                objSlabMastDB = new SlabMastDB(mCompanyCode);
                lstSlabMast = objSlabMastDB.GetList(0, false);
                return lstSlabMast;
            }
            catch (Exception ex)
            {
                Type objMyType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch PT Report Data .", ex, objMyType, SylaTec.ExceptionHandler.ExceptionType.DB);

                return null;
            }
        } 
    }
}
