/*
 * Works out one employee's salary arrears by loading current attendance-basket values into an
 * arrear spread, then taking each salary column as the spread value minus the attendance value and
 * the arrears already recorded for that employee. CalculateArrears walks slab columns, then the
 * allowance, deduction and variable rows, and hands each row to Cal_ColCodeVal, which writes the
 * difference onto the arrear object through reflection. Professional tax and TDS are then handled
 * as separate optional steps driven by app-setup values. Other helpers read spread values back
 * into an attendance object, map filter types to column names, fetch one column's amount for a
 * month range, copy increment and encashment values, and build a month-wise deduction priority
 * table with a total row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaldeNix.DAL;
using SpinePayCommon.BO;
using SylaTec;
using DraroTro.BO.Salary;
using SpinePayCommon.BLL;
using System.Data;
using DraroTro.BO;
using FarPoint.Web.Spread;
using FarPoint.Mvc.Spread;
using static SylaTec.CommonFunctions;
using static Microsoft.VisualBasic.Conversion;
using DaldeNix.DAL.ReportWriter;
using DaldeNix.BO;
using DraroTro.BO.Salary.ListView;
using FpSpread = FarPoint.Mvc.Spread.FpSpread;

namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {
        #region Methods
        /// <summary>

        /// Function   : CalculateArrears.

        /// </summary>

        /// <returns>SalaryStructure</returns>

        public SalaryStructure CalculateArrears(FpSpread spArrearBasket, SalaryStructure objAtten, SalaryStructure objArrears, List<SalaryColumn> lstProcessSalaryColumn, List<SalaryColumn> lstArrearSalaryColumn, List<SalaryStructure> lstArrears, List<AppSetUp> lstAppSetUp, List<ColumnSetup> lstColumnSetup, SalaryProcessEmployeeListView objEmpView, SalaryStructure objAttenFullDays, bool doNotReCalculateTDSRate = false)
        {
            try
            {

                // Only the exact setup value "1" turns on TDS arrears; any other value, or a
                // missing one, leaves them off.
                bool calTDSArrearFlag = (AppSetUpManager.GetSetupValue(lstAppSetUp, "CalTDSArrears") == "1" ? true : false);
                ColumnSetupManager columnSetupMgr = new ColumnSetupManager(objSpineUserIdentity);
                SuplimenManager suplimenManager= new SuplimenManager(objSpineUserIdentity);
                var columnSetupData = columnSetupMgr.GetColumnSetupList();

                // The P.Tax column code is taken from the user-defined setup; it stays null if
                // that group or entry is absent, and every later P.Tax step is guarded against
                // that.
                var pTaxCode = columnSetupData["UserDefinedSetup"]?.Where(x => x.SetupName == "P.Tax")?.FirstOrDefault()?.col_code;

                var lstSlabSalaryColumn = lstArrearSalaryColumn.Where(a => a.f_slab == SalaryColumn.SalaryColumnType.Slab).ToList();
                // Slab and TDS columns are kept out of the ordinary difference list, so slab
                // columns are only copied in, not differenced.
                var lstOtherSalaryColumn = lstArrearSalaryColumn.Where(a => a.f_slab != SalaryColumn.SalaryColumnType.Slab && a.f_slab != SalaryColumn.SalaryColumnType.TDS).ToList();
                // Only earlier arrear records for this employee are summed later, so arrears
                // already paid are not counted twice.
                List<SalaryStructure> lstArrearsEmpWise = lstArrears?.Where(a => a.objEmployee.emp_code == objAtten.objEmployee.emp_code).ToList();

                string TDSCode=string.Empty;
                if (calTDSArrearFlag)
                {
                    TDSCode = (lstColumnSetup.Where(a => a.SetupName == "TDS")).FirstOrDefault()?.col_code;
                    if (lstArrearSalaryColumn.Exists(a => a.col_code == TDSCode))
                    {
                        // When TDS arrears are on and TDS is an arrear column, it joins the
                        // ordinary list so Cal_ColCodeVal sets a first difference; the rate step
                        // near the end then overwrites it.
                        lstOtherSalaryColumn.Add((lstArrearSalaryColumn.Where(a => a.col_code == TDSCode)).FirstOrDefault());
                    }
                }

                //Populate Atten Basket Values on  the spread
                if (lstSlabSalaryColumn != null)
                {
                    foreach (SalaryColumn objSC in lstSlabSalaryColumn)
                    {
                        int iDepid = 0;
                        // The spread row comes from the number after the first character, so "a12"
                        // maps to row 11.
                        int iCol = Convert.ToInt32(Val(objSC.col_code.Substring(1)) - 1);
                        // The column is picked by which letter the code contains: "a" goes to
                        // column 1, "d" to column 3, anything else to column 5.
                        if (objSC.col_code.Contains("a"))
                            iDepid = 1;
                        else if (objSC.col_code.Contains("d"))
                            iDepid = 3;
                        else
                            iDepid = 5;

                        // Clearing the formula first lets the attendance value stay as a fixed
                        // number instead of being recomputed by the sheet.
                        spArrearBasket.ActiveSheetView.Cells[iCol, iDepid].Formula = "";
                        if (objSC.col_code != TDSCode)
                            spArrearBasket.ActiveSheetView.Cells[iCol, iDepid].Value = objAtten.GetType().GetProperty(objSC.col_code).GetValue(objAtten);
                    }
                }

                //END Populate Atten Basket Values on  the spread
                //Populate Arrear Basket Values on  the spread

                double dTotalAllow = 0;
                // Only allowance differences add to dTotalAllow, which later forms the TDS base;
                // deduction results are not kept.
                for (int iRow = 0; iRow < 60; iRow++)
                {
                    string col_code = "";
                    col_code = "a" + (iRow + 1);
                    dTotalAllow += this.Cal_ColCodeVal(spArrearBasket, lstOtherSalaryColumn, lstArrearsEmpWise, objArrears, objAtten, col_code, iRow, 1);
                    col_code = "d" + (iRow + 1);
                    this.Cal_ColCodeVal(spArrearBasket, lstOtherSalaryColumn, lstArrearsEmpWise, objArrears, objAtten, col_code, iRow, 3);
                }

                // Variable rows run up to cTotRows, a separate limit from the 60 allowance and
                // deduction rows.
                for (int iRow = 0; iRow < cTotRows; iRow++)
                {
                    string col_code = "v" + (iRow + 1);
                    this.Cal_ColCodeVal(spArrearBasket, lstOtherSalaryColumn, lstArrearsEmpWise, objArrears, objAtten, col_code, iRow, 5);
                }
                // A setting of "0" means the P.Tax arrear is forced to zero; any other value
                // recomputes it from the slab.
                if (AppSetUpManager.GetSetupValue(lstAppSetUp, "CalculatePTaxWhileArrear") == "0")
                {
                    if (!string.IsNullOrEmpty(pTaxCode))
                    {
                        objArrears.GetType().GetProperty(pTaxCode)?.SetValue(objArrears, 0);
                    }
                }
                else
                {
                    var slabmastdb = new SlabMastDB(mCompanyCode);
                    // Looks up which salary column the P.Tax slab for this month, grade and state
                    // is calculated on.
                    var slabCalOnVariableName = slabmastdb.GetSlabCalOnVariableName(objEmpView.mnth_year,objEmpView.gradeId,objEmpView.stateId,pTaxCode);
                    if (!string.IsNullOrEmpty(slabCalOnVariableName) && objEmpView.lab_flag==1)
                    {
                        int rClCodeIndex3 = Convert.ToInt32(Val(slabCalOnVariableName.Substring(1)) - 1);
                        var cTF_Col5_Formula = spArrearBasket.Sheets[0].Cells[rClCodeIndex3, 5].Formula;
                        spArrearBasket.Sheets[0].Cells[rClCodeIndex3, 5].Formula = "";
                        // The slab base cell (column 5) is reset to a full-days figure: current
                        // value minus the attendance value plus the full-days value, e.g. 9000 -
                        // 6000 + 10000 = 13000.
                        spArrearBasket.Sheets[0].Cells[rClCodeIndex3, 5].Value = SpreadFunctions.GetCellValue<double>(spArrearBasket, rClCodeIndex3, 5) - Convert.ToDouble(objAtten.GetType().GetProperty(slabCalOnVariableName)?.GetValue(objAtten)) + Convert.ToDouble(objAttenFullDays.GetType().GetProperty(slabCalOnVariableName)?.GetValue(objAttenFullDays));
                        if (!string.IsNullOrEmpty(pTaxCode))
                        {
                            rClCodeIndex3 = Convert.ToInt32(Val(pTaxCode.Substring(1)) - 1);
                            // The P.Tax arrear is the slab result on the adjusted spread minus the
                            // P.Tax already charged on full days, e.g. 200 - 150 = 50.
                            spArrearBasket.Sheets[0].Cells[rClCodeIndex3, 3].Value = calculateSlabValue(spArrearBasket, objEmpView, pTaxCode) - Convert.ToDouble(objAttenFullDays.GetType().GetProperty(pTaxCode)?.GetValue(objAttenFullDays));
                            objArrears.GetType().GetProperty(pTaxCode)?.SetValue(objArrears, SpreadFunctions.GetCellValue<double>(spArrearBasket, rClCodeIndex3, 3));
                        }
                    }
                }
                //End Populate Basket Values on  the spread
                objArrears.new_basic = SpreadFunctions.GetCellValue<double>(spArrearBasket, 0, 6) - (objAtten.new_basic + Val(lstArrearsEmpWise?.Sum(a => a.new_basic)));
                // Basic and new basic come from column 6 (row 1 and row 0) and follow the same
                // rule: spread value minus the attendance value minus earlier arrears.
                objArrears.basic = SpreadFunctions.GetCellValue<double>(spArrearBasket, 1, 6) - (objAtten.basic + Val(lstArrearsEmpWise?.Sum(a=>a.basic)));
                // These markers are set on every arrear result that reaches this point.
                objArrears.SupType = "A";
                objArrears.processed = "Y";
                if (calTDSArrearFlag && !string.IsNullOrEmpty(TDSCode))
                {
                    // The rate is looked up on new basic plus allowance arrears plus the
                    // employee's taxable income.
                    var tdsRate = suplimenManager.GetTDSRate(objArrears.new_basic + dTotalAllow + objEmpView.TaxableIncome,objEmpView, objEmpView.mnth_year);
                    // When the rate must not be recalculated, the value in spread cell (2, 14)
                    // replaces the rate just looked up.
                    if (doNotReCalculateTDSRate){
                        int rowRC = 2;
                        int colRC = 14;
                        tdsRate=SpreadFunctions.GetCellValue<double>(spArrearBasket, rowRC, colRC);
                    }
                    // TDS covers only the arrear amounts and is rounded to a whole number, e.g.
                    // (4000 + 1000) × 10 / 100 = 500.
                    objArrears.GetType().GetProperty(TDSCode)?.SetValue(objArrears, CommonFunctions.RoundOff((dTotalAllow + objArrears.new_basic) * tdsRate / 100, 0));

                }
                return objArrears;
            }
            catch (Exception ex)
            {
                // Every failure is logged and gives null, so callers must check for null before
                // using the result.
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(ErrorMsg, ex, t, ExceptionHandler.ExceptionType.DataAccess);
                return null;
            }
        }

        /// <summary>
        /// Gives the arrear for one column code as spread cell (iRow, iCol) minus the attendance
        /// value and minus the sum of this employee's earlier arrears, e.g. 1200 - (1000 + 150) =
        /// 50. A code that is not in the calculation list gives 0 and also sets that code to 0 on
        /// the attendance object. The result is written to objArrears as well as returned.
        /// </summary>
        private double Cal_ColCodeVal(FpSpread spArrearBasket, List<SalaryColumn> lstCalculateColCodes, List<SalaryStructure> lstArrearsEmpWise, SalaryStructure objArrears, SalaryStructure objAtten, string col_code, int iRow, int iCol)
        {
            double val;
            double cLine = SpreadFunctions.GetCellValue<double>(spArrearBasket, iRow, iCol);
            if (!lstCalculateColCodes.Exists(a => a.col_code == col_code))
            {
                cLine = 0;
                // This uses GetProperty without a null check, so every a/d/v code tried must exist
                // as a property on the attendance object.
                objAtten.GetType().GetProperty(col_code).SetValue(objAtten, 0);
                val = 0;
            }
            else
            {
                double a = cLine;
                double b = Convert.ToDouble(objAtten.GetType().GetProperty(col_code)?.GetValue(objAtten));
                // With no earlier arrears list, c is null and counts as 0 in the subtraction.
                double? c = lstArrearsEmpWise?.Sum(x => Convert.ToDouble(x.GetType().GetProperty(col_code)?.GetValue(x)));
                val = a - (b + Convert.ToDouble(c));
            }

            objArrears.GetType().GetProperty(col_code)?.SetValue(objArrears, val);
            return val;
        }
        /// <summary>

        /// Function   : Reprocess Salary for Mid Month of Termination

        /// </summary>

        /// <returns>SalaryStructure</returns>

        public SalaryStructure ReprocessSalaryForMidMonth(FpSpread spAtten, SalaryStructure objAtten)
        {
            // Reverses the spread loading: it reads the allowance, deduction and variable cells
            // plus the two column-6 basic cells back into objAtten. Codes with no matching
            // property are skipped. Returns null after logging if anything fails.
            try
            {
                //Populate Atten Basket Values on  the spread
                string sRec = "";
                for (int i = 0; i < 60; i++)
                {
                    sRec = "a" + (i + 1);
                    var t = SpreadFunctions.GetCellValue<double>(spAtten, i, 1);
                    objAtten.GetType().GetProperty(sRec)?.SetValue(objAtten, t);

                    sRec = "d" + (i + 1);
                    var x = SpreadFunctions.GetCellValue<double>(spAtten, i, 3);
                    objAtten.GetType().GetProperty(sRec)?.SetValue(objAtten, x);
                }
                for (int i = 0; i < cTotRows; i++)
                {
                    sRec = "v" + (i + 1);
                    var t = SpreadFunctions.GetCellValue<double>(spAtten, i, 5);
                    objAtten.GetType().GetProperty(sRec)?.SetValue(objAtten, t);
                }

                // Row 1 of column 6 goes to basic and row 0 to new_basic, the same cells
                // CalculateArrears reads.
                objAtten.basic = SpreadFunctions.GetCellValue<double>(spAtten, 1, 6);
                objAtten.new_basic = SpreadFunctions.GetCellValue<double>(spAtten, 0, 6);

                return objAtten;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(ErrorMsg, ex, t, ExceptionHandler.ExceptionType.DataAccess);
                return null;
            }
        }

        /// <summary>
        /// Maps a numeric filter type from 1 to 8 to a column name; any other value gives an empty
        /// string.
        /// </summary>
        private string GetColumnName(int type)
        {
            string strColumnName = "";
            if (type == 1)
                strColumnName = "CompId";
            else if (type == 2)
                strColumnName = "GradeId";
            else if (type == 3)
                strColumnName = "BranchId";
            else if (type == 4)
                strColumnName = "DeptId";
            else if (type == 5)
                strColumnName = "divisionid";
            else if (type == 6)
                strColumnName = "unitid";
            else if (type == 7)
                strColumnName = "categoryid";
            else if (type == 8)
                strColumnName = "groupid";
            return strColumnName;
        }

        /// <summary>
        /// Returns the employee's id for a column name from GetColumnName, matching exact case; an
        /// unknown name gives 0. The nullable ids are read through .Value, so a null id raises an
        /// exception instead of giving 0.
        /// </summary>
        private int GetValueId(SalaryStructure objSalaryStructure, string columnName)
        {
            int iValue = 0;
            if (columnName == "CompId")
                iValue = objSalaryStructure.objEmployee.Compid.Value;
            else if (columnName == "GradeId")
                iValue = objSalaryStructure.objEmployee.GradeId;
            else if (columnName == "BranchId")
                iValue = objSalaryStructure.objEmployee.BranchId;
            else if (columnName == "DeptId")
                iValue = objSalaryStructure.objEmployee.DeptId;
            else if (columnName == "divisionid")
                iValue = objSalaryStructure.objEmployee.DivisionId.Value;
            else if (columnName == "unitid")
                iValue = objSalaryStructure.objEmployee.UnionId.Value;
            else if (columnName == "categoryid")
                iValue = objSalaryStructure.objEmployee.CategoryID.Value;
            else if (columnName == "groupid")
                iValue = objSalaryStructure.objEmployee.GroupId.Value;
            return iValue;
        }

        /// <summary>
        /// Fetches one salary column's amount for an employee over a month range through the report
        /// writer. An empty code, a null table or any exception gives 0.
        /// </summary>
        private double GetEsicColumnAmt(string col_code, int emp_code, int fromMnthYear, int toMnthYear)
        {
            try
            {

                if (!string.IsNullOrEmpty(col_code))
                {
                    ReportWriterDB objReportWriterDB = new ReportWriterDB(mCompanyCode);

                    StandardFilters objStandardFilters = new StandardFilters
                    {
                        EmployeeID = emp_code.ToString()
                    };
                    var objSelectedfields = new Dictionary<string, string>();
                    // The first letter check that matches picks the data source, so a code
                    // containing "a" always reads from the allowance source, even if it also
                    // contains "d" or "v".
                    if (col_code.Contains("a"))
                    {
                        objSelectedfields.Add("emp_code", "ALLOWSAL.M");
                        objSelectedfields.Add(col_code, "ALLOWSAL.S");
                    }
                    else if (col_code.Contains("d"))
                    {
                        objSelectedfields.Add("emp_code", "DEDSAL.M");
                        objSelectedfields.Add(col_code, "DEDSAL.S");
                    }
                    else if (col_code.Contains("v"))
                    {
                        objSelectedfields.Add("emp_code", "VARSAL.M");
                        objSelectedfields.Add(col_code, "VARSAL.S");
                    }

                    var dt = objReportWriterDB.GetReportWriter(objSelectedfields, objStandardFilters, objSpineUserIdentity, null, null, fromMnthYear, toMnthYear, SpinePayCommon.BO.EmpSettleType.None, null);
                    if (dt != null)
                    {
                        // Only the first returned row is read.
                        return Val(dt.AsEnumerable().FirstOrDefault()?[col_code]);
                    }
                    else return 0;
                }
                else return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>

        /// Function   : GetIncrEnchValues.

        /// </summary>

        public void GetIncrEnchValues(List<SalaryColumn> lstLoanTypeColumn, SalaryStructure objAttenBasketEmp)
        {
            // For each loan-type column, copies the value of its col_code property into the
            // increment or encashment field named by its attach type. A null list changes nothing,
            // and when two columns share an attach type the later one wins. The direct (double)
            // cast requires the property to hold a double.
            if (lstLoanTypeColumn != null)
            {
                foreach (SalaryColumn objLoan in lstLoanTypeColumn)
                {
                    if (objLoan.loan_part == SalaryColumn.AttachAs.PLEnch)
                        objAttenBasketEmp.PLEnch = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.CLEnch)
                        objAttenBasketEmp.CLEnch = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.SKEnch)
                        objAttenBasketEmp.skench = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.OTEnch)
                        objAttenBasketEmp.OTEnch = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.COEnch)
                        objAttenBasketEmp.COEnch = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.L1Ench)
                        objAttenBasketEmp.L1_ench = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.L2Ench)
                        objAttenBasketEmp.L2_ench = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.L3Ench)
                        objAttenBasketEmp.L3_ench = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.L4Ench)
                        objAttenBasketEmp.L4_ench = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.L5Ench)
                        objAttenBasketEmp.L5_ench = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.SKIncrement)
                        objAttenBasketEmp.sk_increm = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.CASIncrement)
                        objAttenBasketEmp.cas_increm = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.PrivilegeIncrement)
                        objAttenBasketEmp.priv_increm = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.CompensationIncrement)
                        objAttenBasketEmp.compen_increm = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.OtherIncrement)
                        objAttenBasketEmp.OthIncrement = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.L1Increment)
                        objAttenBasketEmp.L1_increm = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.L2Increment)
                        objAttenBasketEmp.L2_increm = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.L3Increment)
                        objAttenBasketEmp.L3_increm = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.L4Increment)
                        objAttenBasketEmp.L4_increm = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                    else if (objLoan.loan_part == SalaryColumn.AttachAs.L5Increment)
                        objAttenBasketEmp.L5_increm = (double)objAttenBasketEmp.GetType().GetProperty(objLoan.col_code).GetValue(objAttenBasketEmp);
                }
            }
        }


        /// <summary>
        /// Builds a month-wise table of deductions whose priority order is from 1 to 999 and adds a
        /// total row. It returns null when there are no such deductions or on any error, and
        /// returns the raw table unchanged when no rows come back.
        /// </summary>
        public DataTable GetAttenPriorityData(StandardFilters objStandardFilters, int FromMnthYear, int ToMnthYear)
        {
            try
            {
                DataTable objDT = null;
                objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Employee, objSpineUserIdentity);
                objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);

                var lstSalColAttenPriority = objSalaryColumnManager.GetDeductions().Where(x => x.dedPriOrder > 0 && x.dedPriOrder < 1000).ToList();

                var dyCols = new Dictionary<string, string>();
                if (lstSalColAttenPriority != null && lstSalColAttenPriority.Count > 0)
                {
                    var distCol_Codes = lstSalColAttenPriority.Select(x => x.col_code).Distinct().ToList();

                    var col_Name = string.Empty;
                    foreach (var col_code in distCol_Codes)
                    {
                        col_Name = Convert.ToString(lstSalColAttenPriority.Where(x => x.col_code == col_code).Select(x => x.col_name).FirstOrDefault() ?? "").Trim();
                      
                        // Keys are trimmed column names, so two codes with the same name make Add
                        // throw; the catch then returns null.
                        dyCols.Add(col_Name, col_code);
                    }

                    objDT = objSalaryStructureDB.GetAttenPriorityData(objStandardFilters, dyCols, FromMnthYear, ToMnthYear);
                    if (objDT != null && objDT.Rows.Count > 0)
                    {
                        var dtTemp = objDT.Clone();
                        // The first three columns are turned into strings so the month and the
                        // total label can hold text; ImportRow converts the existing values.
                        for (int i = 0; i < 3; i++)
                        {
                            dtTemp.Columns[i].DataType = typeof(string);
                        }
                        foreach (DataRow row in objDT.Rows)
                        {
                            dtTemp.ImportRow(row);
                        }

                        for (int i = 0; i < dtTemp.Rows.Count; i++)
                        {
                            // Replaces the numeric month-year with its short month name.
                            dtTemp.Rows[i]["mnth_year"] = SylaTec.CommonFunctions.GetMonthYearName(Convert.ToInt32(dtTemp.Rows[i]["mnth_year"]), "MMM");
                        }
                        var drTotal = dtTemp.NewRow();
                        drTotal[1] = "<b>Total</b>";
                        for (int i = 3; i < dtTemp.Columns.Count; i++)
                        {
                            // Each column from 3 on is summed after commas are removed, and
                            // "{0:0}" rounds the total to a whole number, e.g. "1,250.6" plus 300
                            // gives "1551".
                            drTotal[i] = String.Format("{0:0}", dtTemp.AsEnumerable().Where(a => Convert.ToString(a[0]) != "<b>Total</b>").Sum(a => Convert.ToDouble(Val(Convert.ToString($"{a[i]}").Replace(",", "")))));
                        }
                        dtTemp.Rows.Add(drTotal);
                        objDT = dtTemp;
                    }
                }


                return objDT;
            }
            catch (Exception ex)
            {
                Type t = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Atten Priority Data.", ex, t, ExceptionHandler.ExceptionType.DataAccess);
                return null;
            }
        }



        #endregion
    }

}
