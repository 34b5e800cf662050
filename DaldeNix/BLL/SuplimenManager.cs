/*
 * Builds, imports, reads back and deletes supplementary salary records for a batch of employees,
 * and works out the TDS amount or rate on an extra amount. Save walks each requested entry. It
 * picks a salary structure and a processed-pay row, overwrites attendance or pay-column values,
 * runs the structure through a FarPoint spread to calculate it, and copies the calculated columns
 * back by reflection. Only after every entry succeeds does it hand the whole list to SuplimenDB in
 * one call. Import parses a tab- or comma-separated upload into the SuplementaryMultiple list that
 * Save takes, either as day fields or as named pay columns. Save and Delete both finish by
 * refreshing reimbursement values for the affected employees and month.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DraroTro.BO.Salary;
using DaldeNix.BLL.Tax;
using DaldeNix.DAL;
using DraroTro.BO.Salary.ListView;
using System.Diagnostics;
using SpineDBHelper;
using SpinePayCommon.BO;
using StandardFilters = DraroTro.BO.StandardFilters;

namespace DaldeNix.BLL
{
    /// <summary>
    /// Holds one user identity and one SuplimenDB for its lifetime. The methods build their helper
    /// managers afresh on each call and assign no fields, so an instance carries no state from one
    /// call to the next.
    /// </summary>
    public class SuplimenManager
    {
        #region "Purpose: This Class will be used to save new SuplimenManager .... "
        /*********************************************************************
         * Class           :   SuplimenManager                                 *

         * Description     :   This class can be used to save supplementary salary*
         *                                                                                                                *
        **********************************************************************/
        #endregion


        public static string MODULENAME = "Supplementary";

        /// <summary>
        /// Data-access object created by either constructor. Save, Delete and
        /// LoadSuplimenEditEmployees go through it.
        /// </summary>
        private DaldeNix.DAL.SuplimenDB objSuplimenDB;
        /// <summary>
        /// Full name of this class. Each catch block resolves it with Type.GetType so the exception
        /// logger receives this class's Type.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.SuplimenManager"; // this is the namespace
        /// <summary>
        /// Identity of the calling user. Every helper manager built in the methods receives it, and
        /// GetTDSAmount and GetTDSRate also read its UserKey.
        /// </summary>
        private SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity = null;

        private string ErrorMsg = "";
        private int retVal = 0;
        /// <summary>
        /// Decrypted company code, filled only by the single-argument constructor. Save passes it
        /// to AppSetUpDB and SalaryProcessDB, and IsTaxSlabTaxLimitExist passes it to ExpensesDB.
        /// With the three-argument constructor it stays String.Empty.
        /// </summary>
        private string mCompanyCode = String.Empty;
        /// <summary>
        /// Set only by the three-argument constructor, where mProvider and dbType are used to build
        /// SuplimenDB.
        /// </summary>
        String mProvider = String.Empty;
        int dbType = (int)0;
        /// <summary>
        /// Decrypts the company code carried in the identity, using the key returned by getHashKey.
        /// It then gives that code, the identity and no filter object to SuplimenDB.
        /// </summary>
        public SuplimenManager(SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = SylaTec.GlobalFunctions.SpineDecrypt(SylaTec.GlobalFunctions.getHashKey(SylaTec.GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objSuplimenDB = new DaldeNix.DAL.SuplimenDB(mCompanyCode, objSpineUserIdentity, (StandardFilters)null);
        }

        /// <summary>
        /// Builds SuplimenDB from a provider string and a database type instead of a company code.
        /// mCompanyCode is left empty, so methods that pass it to their own data objects hand them
        /// String.Empty.
        /// </summary>
        public SuplimenManager(string mProvider, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.mProvider = mProvider;
            this.dbType = dbType;
            objSuplimenDB = new DaldeNix.DAL.SuplimenDB(mProvider, dbType);
        }
        /// <summary>
        /// Save Suplimen(all two form i.e Supplementary & Commit)...
        /// </summary>
        /// <param name="FpSpread1">new settle spread sheet object.</param>
        /// <param name="lstSupplementary">list of supplementary objects.</param>
        /// <param name="objStandardFilters">filter object for various conditions</param>
        /// <param name="mnth_year">mnth year of month( example: jan 2015 is 201501 and Nov 2000 is 200011)</param>
        /// <param name="AdjustIn">selected month</param>
        /// <param name="DaysBased">Days Base Suppliment Or Amount Based</param>
        /// <param name="ErrMsg">Error message to capture error while save data.</param>
        /// <returns>Returns true if successfull, false if not.</returns>
        public bool Save(FarPoint.Mvc.Spread.FpSpread FpSpread1, List<SuplementaryMultiple> lstSupplementary, StandardFilters objStandardFilters, DraroTro.BO.Salary.BatchMast objBatchMast, int mnth_year, int AdjustIn, bool DaysBased, byte DoNotRestrictPF, ref string ErrMsg)
        {
            // The steps run in this order: resolve the financial-year start and stop if tax slabs
            // or limits are missing, check the batch remark, load lookups once, then build one
            // calculated SalaryStructure per entry. Any failure inside the loop returns false
            // before objSuplimenDB.Save runs, so entries reach the database all together or not at
            // all. An empty lstSupplementary skips the save and returns true.
            try
            {
                // Holds the grade whose columns are currently in lstSalaryColumn; see the grade
                // check inside the loop.
                int gradeId = 0;
                int fromPeriod = 0;
                var lstSalaryStructure = new List<SalaryStructure>();
                SpinePayCommon.DAL.AppSetUpDB appSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                DaldeNix.DAL.SalaryProcessDB processDB = new DaldeNix.DAL.SalaryProcessDB(mCompanyCode);
                SalaryStructureManager objSalaryStructureManagerSupplimentary = new SalaryStructureManager(SalaryStructure.SalaryPayType.Supplimentary, objSpineUserIdentity);
                SalaryStructureManager objSalaryStructureManagerMonthly = new SalaryStructureManager(SalaryStructure.SalaryPayType.EmpPay, objSpineUserIdentity);
                SalaryStructureManager objSalaryStructureManager = new SalaryStructureManager(SalaryStructure.SalaryPayType.Arrear, objSpineUserIdentity);
                SalaryColumnManager objSalaryColManager = new SalaryColumnManager(objSpineUserIdentity);
                SpinePayCommon.BLL.ColumnSetupManager objColumnSetupManager = new SpinePayCommon.BLL.ColumnSetupManager(objSpineUserIdentity);
                SalaryMonthManager objSalaryMonthManager = new SalaryMonthManager(objSpineUserIdentity);
                List<SalaryColumn> lstSalaryColumn = null;
                // Turns mnth_year into the April that starts its financial year. For 201511 the
                // month 11 is above 3, giving "2015"+"04" = 201504. For 201502 the month 2 is not,
                // so the year drops to 2014, giving 201404.
                if (SylaTec.CommonFunctions.GetMnthFromMnthYear(mnth_year) > 3)
                {
                    fromPeriod = Convert.ToInt32(SylaTec.CommonFunctions.GetYearFromMnthYear(mnth_year) + "04");
                }
                else
                {
                    fromPeriod = Convert.ToInt32(((SylaTec.CommonFunctions.GetYearFromMnthYear(mnth_year) - 1).ToString()) + "04");
                }

                // The tax check looks up slabs and limits by the year part of fromPeriod, so
                // 201404 checks year 2014.
                if (!IsTaxSlabTaxLimitExist(fromPeriod))
                {
                    ErrMsg = "Tax Slab / Tax Limit does not exist for FY " + SylaTec.CommonFunctions.GetFinancialYear(SylaTec.CommonFunctions.GetStartDateOfMonth(mnth_year));
                    return false;
                }
                // Remarks of up to 150 characters pass.
                if (objBatchMast.Remark.Length > 150)
                {
                    ErrMsg = "Batch Remark should be less than 150 characters.";
                    return false;
                }

                // These lookups are loaded once and reused for every entry: the "Process" app
                // setups, the column setup, the EmpPay structures, the Arrear-type structures for
                // mnth_year, the "emppayhis" process rows for mnth_year, the "emppay" rows with
                // month 0, and the salary month record.
                List<SpinePayCommon.BO.AppSetUp> lstAppSetup = appSetUpDB.GetList("Process", false);
                List<SpinePayCommon.BO.ColumnSetup> lstColSetUp = objColumnSetupManager.GetList(false);
                List<DraroTro.BO.Salary.SalaryStructure> lstSuppysTemp = objSalaryStructureManagerMonthly.GetList(objStandardFilters, 0, 0, 0, 0, false, "", 0);
                List<DraroTro.BO.Salary.SalaryStructure> lstMonthlys = objSalaryStructureManager.GetList(objStandardFilters, 0, mnth_year, 0, 0, false, "",0);
                List<SalaryProcessEmployeeListView> lstProcessEmployeeListView = processDB.SalaryProcessEmployeeList(objStandardFilters, mnth_year, "emppayhis");
                List<SalaryProcessEmployeeListView> lstProcessEmployeeListView1 = processDB.SalaryProcessEmployeeList(objStandardFilters, 0, "emppay");
                SalaryMonth objSalaryMonth = objSalaryMonthManager.GetItem(mnth_year);

                DraroTro.BLL.EmployeeManager empManager = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);
                DraroTro.BO.Salary.Helpers.SuplimenSetup objSuplimenSetup = new DraroTro.BO.Salary.Helpers.SuplimenSetup();
                DraroTro.BO.Salary.SalaryStructure objSalaryStructure = null;
                List<DraroTro.BO.Employee> lstEmp = empManager.GetList(objStandardFilters);
                // International and UAE builds always get RestrictPF 0. Otherwise RestrictPF is 1
                // only when the "RestrictPF" setup is exactly "1".
                if (SpineDBHelper.SpinePayFilters.International_version || SpineDBHelper.SpinePayFilters.UAE_Version)
                {
                    objSuplimenSetup.RestrictPF = (byte)0;
                }
                else
                {
                    objSuplimenSetup.RestrictPF = Convert.ToByte(SpinePayCommon.BLL.AppSetUpManager.GetSetupValue(lstAppSetup, "RestrictPF") == "1" ? "1" : "0");
                }
                // Both TDS flags are true only when their setup string is exactly "1".
                objSuplimenSetup.TDSAmountBased = (SpinePayCommon.BLL.AppSetUpManager.GetSetupValue(lstAppSetup, "TDSAmountBased") == "1" ? 1 : 0) == 1 ? true : false;
                objSuplimenSetup.TDSRateBased = (SpinePayCommon.BLL.AppSetUpManager.GetSetupValue(lstAppSetup, "TDSRateBased") == "1" ? 1 : 0) == 1 ? true : false;
                // objSuplimenSetup is one object shared by every entry and passed to
                // salarySpreadFill each time.
                objSuplimenSetup.DaysBased = DaysBased;
                List<DraroTro.BO.Salary.SalaryColumn> lstCheckColumn = new List<DraroTro.BO.Salary.SalaryColumn>();
                foreach (var supplementary in lstSupplementary)
                {
                    // Per-entry try. An exception here is logged against the entry's emp_t_code
                    // and ends the whole Save with false.
                    try
                    {
                        double totday = 0;
                        // Prefers the employee's processed-pay row for mnth_year. When it exists,
                        // its tot_day and the Arrear-type structure for the month are used.
                        var stObj = lstProcessEmployeeListView.Where(a => a.emp_code == supplementary.emp_code).FirstOrDefault();
                        // Fallback when the month has no processed row: the EmpPay structure and
                        // the "emppay" row are used. The row's month fields are overwritten with
                        // mnth_year so the spread calculates for that month. An employee found in
                        // neither process list stops the save with an error.
                        if (stObj == null)
                        {
                            objSalaryStructure = lstSuppysTemp?.Where(a => a.objEmployee.emp_code == supplementary.emp_code).FirstOrDefault();
                            stObj = lstProcessEmployeeListView1.Where(a => a.emp_code == supplementary.emp_code).FirstOrDefault();
                            if (stObj == null)
                            {
                                ErrMsg = "Salary structure in not defined for the Employee Code : " + supplementary.emp_t_code;
                                return false;
                            }
                            stObj.mnth_year = mnth_year;
                            stObj.mnth = SylaTec.CommonFunctions.GetMnthFromMnthYear(mnth_year);
                            stObj.year = SylaTec.CommonFunctions.GetYearFromMnthYear(mnth_year);
                            // Total days come from the salary month record when one exists for
                            // mnth_year, otherwise from ReturnMonthDay on that month.
                            if (objSalaryMonth != null)
                            {
                                totday = objSalaryMonth.tot_day;
                            }
                            else
                            {
                                totday = SylaTec.CommonFunctions.ReturnMonthDay(mnth_year);
                            }
                        }
                        else
                        {

                            totday = stObj.tot_day;
                            objSalaryStructure = lstMonthlys.Where(a => a.objEmployee.emp_code == supplementary.emp_code).FirstOrDefault();
                        }

                        // Salary columns are fetched per grade and reused while consecutive
                        // entries share a grade, so input grouped by grade fetches fewer lists.
                        // Because gradeId starts at 0, a first entry whose grade is 0 fetches
                        // nothing, and lstSalaryColumn stays null.
                        if (gradeId != stObj.gradeId)
                        {
                            gradeId = stObj.gradeId;
                            lstSalaryColumn = objSalaryColManager.GetList(gradeId);
                        }

                        #region "Get required objSalaryStructureManager List...."
                        // The structure is the element taken from the shared lookup list, not a
                        // copy. These writes change that element, and the same object is later
                        // added to lstSalaryStructure.
                        objSalaryStructure.tot_day = totday;
                        objSalaryStructure.mnth = SylaTec.CommonFunctions.GetMnthFromMnthYear(mnth_year);
                        objSalaryStructure.year = SylaTec.CommonFunctions.GetYearFromMnthYear(mnth_year);
                        #endregion

                        #region << Set Value From Spread To Process Object >>
                        // Days-based mode: attendance comes from the entry, and days paid is set
                        // equal to days present.
                        if (DaysBased)
                        {
                            objSalaryStructure.day_present = supplementary.day_present;
                            objSalaryStructure.day_paid = supplementary.day_present;
                            objSalaryStructure.paid_holiday = supplementary.paid_holiday;
                            objSalaryStructure.PLEnch = supplementary.PLEnch;
                            objSalaryStructure.ot_hours = supplementary.ot_hours;
                            objSalaryStructure.shift_1 = supplementary.shift_1;
                            objSalaryStructure.shift_2 = supplementary.shift_2;
                            objSalaryStructure.shift_3 = supplementary.shift_3;
                            objSalaryStructure.not_hours = supplementary.not_hours;
                            objSalaryStructure.wkly_off = supplementary.wkly_off;
                        }
                        else
                        {
                            // Amount-based mode: the whole month counts as present and paid, so
                            // only the supplied pay amounts vary.
                            objSalaryStructure.day_present = totday;
                            objSalaryStructure.day_paid = totday;

                            // Takes a snapshot, read by reflection and keyed by col_code, of every
                            // grade column whose f_slab is Emp. It is taken before the pay columns
                            // are cleared so those values can be written back after the reset.
                            var lstEmpColumnToBeInNegative = new List<SalaryColumn>();
                            var emp = new Dictionary<string, double>();
                            if (lstSalaryColumn != null && lstSalaryColumn.Count > 0)
                            {
                                lstEmpColumnToBeInNegative = lstSalaryColumn.Where(x => x.f_slab == SalaryColumn.SalaryColumnType.Emp).ToList();

                                if (lstEmpColumnToBeInNegative != null && lstSalaryColumn.Count > 0)
                                {
                                    foreach (SalaryColumn scol in lstEmpColumnToBeInNegative)
                                    {
                                        double dtemp = Convert.ToDouble(objSalaryStructure.GetType().GetProperty(scol.col_code).GetValue(objSalaryStructure));
                                        emp.Add(scol.col_code, dtemp);
                                    }
                                }
                            }
                            // Weekly off is forced to 0 in amount-based mode.
                            objSalaryStructure.wkly_off = 0;


                            // The structure is reset only when the entry carries columns. basic,
                            // new_basic, a1–a60, d1–d60 and v1–v200 become 0, the Emp snapshot is
                            // restored, and each imported amount is placed on its column. Without
                            // entry columns, the loaded structure keeps its own amounts.
                            if (supplementary.lstSalaryColumn != null)
                            {
                                objSalaryStructure.basic = 0;
                                objSalaryStructure.new_basic = 0;
                                for (int i = 1; i <= 60; i++)
                                {
                                    objSalaryStructure.GetType().GetProperty("a" + i).SetValue(objSalaryStructure, 0);
                                    objSalaryStructure.GetType().GetProperty("d" + i).SetValue(objSalaryStructure, 0);
                                }
                                for (int i = 1; i <= 200; i++)
                                {
                                    objSalaryStructure.GetType().GetProperty("v" + i).SetValue(objSalaryStructure, 0);
                                }
                                if (emp != null && emp.Count > 0)
                                {
                                    foreach (KeyValuePair<string, double> kv in emp)
                                    {
                                        objSalaryStructure.GetType().GetProperty(kv.Key).SetValue(objSalaryStructure, kv.Value);
                                    }
                                }

                                // Imported columns are matched to grade columns by col_name,
                                // ignoring case and surrounding spaces, and written to that
                                // column's col_code property. A name with no grade match is
                                // ignored unless it equals "new basic" ignoring case, which sets
                                // both basic and new_basic. For example, "New Basic" = 15000 gives
                                // basic 15000 and new_basic 15000.
                                foreach (var columns in supplementary.lstSalaryColumn)
                                {
                                    var COL_CODE = lstSalaryColumn.Where(a => a.col_name.ToLower().Trim() == columns.col_name.ToLower().Trim()).FirstOrDefault();
                                    if (COL_CODE != null)
                                    {
                                        objSalaryStructure.GetType().GetProperty(COL_CODE.col_code).SetValue(objSalaryStructure, columns.col_amt);
                                    }
                                    else if (columns.col_name.ToLower() == "new basic")
                                    {
                                        objSalaryStructure.basic = columns.col_amt;
                                        objSalaryStructure.new_basic = columns.col_amt;
                                    }
                                }
                            }
                        }

                        #endregion
                        // PaidIn and AdjustIn both take AdjustIn. GetList passes the same "S" and
                        // "N" codes when it reads supplementary rows back.
                        objSalaryStructure.mnth_year = mnth_year;
                        objSalaryStructure.PaidIn = AdjustIn;
                        objSalaryStructure.AdjustIn = AdjustIn;
                        objSalaryStructure.SupType = "S";
                        objSalaryStructure.SupSubType = "N";
                        objSalaryStructure.SlipType = "S";
                        // The one spread is emptied of all rows and columns and rebuilt for each
                        // entry, so nothing from the previous employee's layout or values carries
                        // over.
                        FpSpread1.Rows.Remove(0, FpSpread1.Rows.Count);
                        FpSpread1.Columns.Remove(0, FpSpread1.Columns.Count);
                        objSalaryStructureManagerSupplimentary.salarySpreadLoad(FpSpread1);
                        // salarySpreadFill calculates the structure inside the spread. A false
                        // result stops the batch with an error naming the employee.
                        if (objSalaryStructureManagerSupplimentary.salarySpreadFill(FpSpread1, lstSalaryColumn, stObj, objSalaryStructure, lstColSetUp, lstAppSetup, objSuplimenSetup, false, false, false))
                        {

                            #region "Get Spread Calulated Object Value...."

                            // The employee's own TDSRate is written into the spread cell at row 2,
                            // column 14 in any of these cases: the employee is professional, has
                            // no PAN, has PAN "PANNOTAVBL", or has IsAdharPanLink 0.
                            byte col = 2;
                            byte col14 = 14;
                            DraroTro.BO.Employee empdt = lstEmp.Where(x => x.emp_code == objSalaryStructure.objEmployee.emp_code).FirstOrDefault();
                            if (empdt != null)
                            {
                                if (empdt.IsProfessional == "Y" || string.IsNullOrWhiteSpace(empdt.Pan_no_new) || empdt.Pan_no_new.ToUpper() == "PANNOTAVBL" || empdt.IsAdharPanLink == 0)
                                {
                                    FpSpread1.Sheets[0].Cells[col, col14].Value = empdt.TDSRate;
                                }
                            }
                            // Spread row j feeds property index j+1: column 1 goes to a, column 3
                            // to d, column 5 to v. So row 0 fills a1, d1 and v1. The
                            // null-conditional call skips indexes with no such property, such as
                            // a61 when the sheet has more than 60 rows.
                            for (int j = 0; j < FpSpread1.Rows.Count; j++)
                            {
                                objSalaryStructure.GetType().GetProperty("a" + (j + 1))?.SetValue(objSalaryStructure, SylaTec.SpreadFunctions.GetCellValue<double>(FpSpread1, j, 1));
                                objSalaryStructure.GetType().GetProperty("d" + (j + 1))?.SetValue(objSalaryStructure, SylaTec.SpreadFunctions.GetCellValue<double>(FpSpread1, j, 3));
                                objSalaryStructure.GetType().GetProperty("v" + (j + 1))?.SetValue(objSalaryStructure, SylaTec.SpreadFunctions.GetCellValue<double>(FpSpread1, j, 5));
                            }
                            // basic and tot_day are cleared before storing. A negative day_present
                            // is stored as leave without pay with its sign flipped, so −2 gives 2.
                            // Otherwise the entry's own leave_wo_pay is used.
                            objSalaryStructure.basic = 0;
                            objSalaryStructure.tot_day = 0;
                            if (supplementary.day_present < 0)
                            {
                                objSalaryStructure.leave_wo_pay = -supplementary.day_present;
                            }
                            else
                            {
                                objSalaryStructure.leave_wo_pay = supplementary.leave_wo_pay;
                            }
                            
                            // Amount-based rows store zero days. Days-based rows pass
                            // GetIncrEnchValues the grade columns whose loan_part is from 11 to
                            // 30. EncashPerDay columns are left out when PLEnch is not 0, and null
                            // is passed when no grade columns are loaded.
                            if (!DaysBased)
                            {
                                objSalaryStructure.day_present = 0;
                                objSalaryStructure.day_paid = 0;
                            }
                            else
                            {
                                List<SalaryColumn> thiscolumn = null;
                                if (lstSalaryColumn != null)
                                {
                                    thiscolumn = lstSalaryColumn.Where(x => (int)x.loan_part >= 11 && (int)x.loan_part <= 30).ToList();
                                }

                                if (objSalaryStructure.PLEnch != 0)
                                {
                                    thiscolumn = thiscolumn != null ? thiscolumn.Where(x => x.loan_part != DraroTro.BO.Salary.SalaryColumn.AttachAs.EncashPerDay).ToList() : null;
                                }
                                objSalaryStructureManagerSupplimentary.GetIncrEnchValues(thiscolumn, objSalaryStructure);
                            }
                            #endregion
                            lstSalaryStructure.Add(objSalaryStructure);
                        }
                        else
                        {
                            ErrMsg = "Failed to save Supplementary for the Employee Code : " + objSalaryStructure.objEmployee.emp_t_code;
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The logged remark and ErrMsg both name the entry's emp_t_code, which is
                        // known even when the structure lookup failed.
                        SpinePayCommon.BO.UserLog objUserLog = new SpinePayCommon.BO.UserLog();
                        objUserLog.ModuleId = "Supplementary";
                        objUserLog.ActionId = (byte)SpinePayCommon.BO.UserLog.en_Action.Save;
                        objUserLog.Remarks = objUserLog.ModuleId + " : failed to save Supplementary for the Employee Code : " + supplementary.emp_t_code;
                        SylaTec.ExceptionHandler.ExceptionLog(objUserLog.Remarks, ex, Type.GetType(MYNAMESPACE));
                        ErrMsg = "Failed to save Supplementary for the Employee Code : " + supplementary.emp_t_code;
                        return false;
                    }
                }
                // One database call saves all calculated structures under the batch, stamped as a
                // supplementary batch for mnth_year. A negative return means failure. Any message
                // SuplimenDB put in ErrMsg is kept after a "Failed to save Supplementary As"
                // prefix.
                if (lstSalaryStructure.Count > 0)
                {
                    objBatchMast.BatchFor = (byte)SpinePayCommon.BO.Constants.BatchType.Supplimentary;
                    objBatchMast.mnth_year = mnth_year;
                    int retVal = objSuplimenDB.Save(lstColSetUp, lstAppSetup, lstSalaryStructure, objBatchMast, DoNotRestrictPF, ref ErrMsg);
                    if (retVal < 0)
                    {
                        if (!string.IsNullOrWhiteSpace(ErrMsg))
                        {
                            ErrMsg = "Failed to save Supplementary As " + ErrMsg;
                        }
                        else
                        {
                            ErrMsg = "Failed to save Supplementary";
                        }
                        return false;
                    }

                    // Every stored structure has mnth_year set to the same value above, so this
                    // loop runs once. It refreshes reimbursement values for all saved employee
                    // codes, passed as one comma-separated list.
                    var lstMnthYear = lstSalaryStructure.Select(a => a.mnth_year).Distinct().ToList();
                    DraroTro.BLL.Reim.ReimMasterManager objManager = new DraroTro.BLL.Reim.ReimMasterManager(objSpineUserIdentity);

                    foreach (var mnthYr in lstMnthYear)
                    {
                        var reimEmpCodes = lstSalaryStructure.Where(a => a.mnth_year == (mnthYr)).Select(a => a.objEmployee.emp_code).ToList();
                        objManager.UpdateReimValues(new StandardFilters() { EmployeeID = SylaTec.CsharpHelper.ConvertToCommaSeperatedString(reimEmpCodes) }, SylaTec.CommonFunctions.GetYearFromMnthYear(mnthYr), null, mnthYr);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions reaching this catch return false with ErrMsg unchanged. That includes
                // exceptions from the reimbursement refresh after the database save has already
                // returned.
                Type type = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save Supplementary.", ex, type);
                return false;
            }
        }

        /// <summary>
        /// Get TDS amount based on total amount i.e total amount = current arrear amt + previous arrear amt
        /// </summary>
        /// <param name="amt">Amount on which TDS is to be calculated. It should be total amount i.e total amount = current arrear amt + previous arrear amt</param>
        /// <param name="objSalaryProcessEmployeeListView">Process details of the employee.</param>
        /// <param name="fromPeriod">From which amount is to be calculated i.e from which mnth year</param>
        /// <returns>Returns total tds amount</returns>
        public double GetTDSAmount(double amt, SalaryProcessEmployeeListView objSalaryProcessEmployeeListView, int fromPeriod, bool IsTDSRound = false)
        {
            // Returns only the extra tax due on amt. It takes the projected total tax payable for
            // the year, subtracts tax already payable, subtracts any TDS already deducted beyond
            // that, floors the result at 0 and rounds it. For example, a projection of 12000 with
            // TotalTaxPayable 10000 and TDSAmt 11000 gives 2000 − 1000 = 1000. With TDSAmt 13000
            // it gives −1000, which becomes 0.
            double totalTax = 0;

            // The projection period starts in April of fromPeriod's financial year, worked out as
            // in Save: 201511 gives 201504 and 201502 gives 201404.
            int mnthYr = 0;
            if (SylaTec.CommonFunctions.GetMnthFromMnthYear(fromPeriod) > 3)
            {
                mnthYr = Convert.ToInt32(SylaTec.CommonFunctions.GetYearFromMnthYear(fromPeriod) + "04");
            }
            else
            {
                mnthYr = Convert.ToInt32(((SylaTec.CommonFunctions.GetYearFromMnthYear(fromPeriod) - 1).ToString()) + "04");
            }
            SpineEssData.SpineEssData spObj = new SpineEssData.SpineEssData();
            // When the user key validates and TaxFebtoMarch is on, the start moves to March. A
            // month above 2 keeps its year, so 201503 gives 201503, while 201502 falls back a year
            // and gives 201403.
            if (spObj.ValidateWebPay(objSpineUserIdentity.UserKey))
            {
                if (spObj.TaxFebtoMarch)
                {
                    if (SylaTec.CommonFunctions.GetMnthFromMnthYear(fromPeriod) > 2)
                    {
                        mnthYr = Convert.ToInt32(SylaTec.CommonFunctions.GetYearFromMnthYear(fromPeriod) + "03");
                    }
                    else
                    {
                        mnthYr = Convert.ToInt32(((SylaTec.CommonFunctions.GetYearFromMnthYear(fromPeriod) - 1).ToString()) + "03");
                    }
                }
            }
            DaldeNix.BLL.Tax.TaxProjectionManager objTaxProManager = new DaldeNix.BLL.Tax.TaxProjectionManager(objSpineUserIdentity);
            DraroTro.BO.Tax.IncomeTaxComp objIncomeTaxComp = objTaxProManager.CalculateTDSAmount(objSalaryProcessEmployeeListView, amt, mnthYr,spObj.TaxFebtoMarch);
            totalTax = objIncomeTaxComp.TotalTaxPayableAmt;
            // it's the total tax payable, hence minus the previously paid total tax payable
            totalTax = totalTax - objSalaryProcessEmployeeListView.TotalTaxPayable;

            // Tax already deducted beyond the earlier payable amount is counted against the new
            // liability before the floor at 0.
            if (objSalaryProcessEmployeeListView.TDSAmt > objSalaryProcessEmployeeListView.TotalTaxPayable)
            {
                totalTax = totalTax- (objSalaryProcessEmployeeListView.TDSAmt- objSalaryProcessEmployeeListView.TotalTaxPayable);
            }
            if (totalTax < 0)
            {
                totalTax = 0;
            }
            // IsTDSRound chooses roundRupee; otherwise RoundOff is applied.
            if (IsTDSRound)
            {
                totalTax = SylaTec.CommonFunctions.roundRupee(totalTax, 1);
            }
            else
            {
                totalTax = SylaTec.CommonFunctions.RoundOff(totalTax, 0);
            }
            return totalTax;
        }


        /// <summary>
        /// Get TDS Rate based on total amount i.e total amount = current arrear amt + previous arrear amt
        /// </summary>
        /// <param name="amt">Amount on which TDS is rate to be calculated. It should be total amount i.e total amount = current arrear amt + previous arrear amt</param>
        /// <param name="objSalaryProcessEmployeeListView">Process details of the employee.</param>
        /// <param name="fromPeriod">From which amount is to be calculated i.e from which mnth year</param>
        /// <returns>Returns the last tax rate</returns>
        public double GetTDSRate(double amt, SalaryProcessEmployeeListView objSalaryProcessEmployeeListView, int fromPeriod)
        {
            // Uses the same period rules as GetTDSAmount: April start, or March when the web-pay
            // check passes with TaxFebtoMarch. It runs the same projection but returns the
            // projection's LastTaxRate, or 0 when the projected total tax payable is 0.
            int mnthYr = 0;
            if (SylaTec.CommonFunctions.GetMnthFromMnthYear(fromPeriod) > 3)
            {
                mnthYr = Convert.ToInt32(SylaTec.CommonFunctions.GetYearFromMnthYear(fromPeriod) + "04");
            }
            else
            {
                mnthYr = Convert.ToInt32(((SylaTec.CommonFunctions.GetYearFromMnthYear(fromPeriod) - 1).ToString()) + "04");
            }
            SpineEssData.SpineEssData spObj = new SpineEssData.SpineEssData();
            if (spObj.ValidateWebPay(objSpineUserIdentity.UserKey))
            {
                if (spObj.TaxFebtoMarch)
                {
                    if (SylaTec.CommonFunctions.GetMnthFromMnthYear(fromPeriod) > 2)
                    {
                        mnthYr = Convert.ToInt32(SylaTec.CommonFunctions.GetYearFromMnthYear(fromPeriod) + "03");
                    }
                    else
                    {
                        mnthYr = Convert.ToInt32(((SylaTec.CommonFunctions.GetYearFromMnthYear(fromPeriod) - 1).ToString()) + "03");
                    }
                }
            }
            DaldeNix.BLL.Tax.TaxProjectionManager objTaxProManager = new DaldeNix.BLL.Tax.TaxProjectionManager(objSpineUserIdentity);
            DraroTro.BO.Tax.IncomeTaxComp objIncomeTaxComp = objTaxProManager.CalculateTDSAmount(objSalaryProcessEmployeeListView, amt, mnthYr,spObj.TaxFebtoMarch);
            if (objIncomeTaxComp.TotalTaxPayableAmt == 0)
            {
                return 0;
            }
            return objIncomeTaxComp.LastTaxRate;
        }




        /// <summary>
        /// Gets the list of  employee Suplimen i.e employee amounts, pay etc. along with basic employee detail
        /// </summary>
        /// <param name="objStandardFilters">filter object for various conditions</param>
        /// <param name="batch_id">batch id</param>
        /// <param name="mnth_year">mnth year of month( example: jan 2015 is 201501 and Nov 2000 is 200011)</param>
        /// <param name="paid_in">month and year in which arrear is to be adjust.</param>
        /// <returns>Returns the list of SalaryStructure with emp code and batch id or all batch id</returns>
        public List<DraroTro.BO.Salary.SalaryStructure> GetList(StandardFilters objStandardFilters, int batchId, int mnth_year, int paid_in, bool DayBaseSuppliment)
        {
            // Reads supplementary structures for the month and paid-in month using the "S" and "N"
            // codes Save writes, then splits them by mode. Days-based keeps rows where any of the
            // ten day or hour fields is nonzero; amount-based keeps rows where all ten are zero.
            // The two filters are exact complements, so every row belongs to exactly one mode. A
            // null list from the database is returned as is, and any exception is logged and
            // returns null.
            try
            {
                var objSalaryStructureDB = new SalaryStructureDB(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Supplimentary, objSpineUserIdentity);
                var lstSalaryStructure = objSalaryStructureDB.GetList(objStandardFilters, 0, mnth_year, 0, batchId, true, "S", paid_in, "N");
                if (lstSalaryStructure != null)
                {
                    if (DayBaseSuppliment)
                    {
                        lstSalaryStructure = lstSalaryStructure.Where(x => !(x.day_present == 0 && x.day_paid == 0 && x.leave_wo_pay == 0 && x.paid_holiday == 0 && x.PLEnch == 0 && x.ot_hours == 0 && x.shift_1 == 0 && x.shift_2 == 0 && x.shift_3 == 0) || x.not_hours != 0).ToList();
                    }
                    else
                    {
                        lstSalaryStructure = lstSalaryStructure.Where(x => x.day_present == 0 && x.day_paid == 0 && x.leave_wo_pay == 0 && x.paid_holiday == 0 && x.PLEnch == 0 && x.ot_hours == 0 && x.shift_1 == 0 && x.shift_2 == 0 && x.shift_3 == 0 && x.not_hours == 0).ToList();
                    }
                }
                return lstSalaryStructure;
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch suplimen list.", ex, type);
                return null;
            }
        }

        /// <summary>
        /// Import the file into the database.
        /// </summary>
        /// <param name="objStandardFilters">filter object for various conditions</param>
        /// <param name="objFileUploder">constant file uploder member</param>
        /// <param name="mnth_year">mnth year of month( example: jan 2015 is 201501 and Nov 2000 is 200011)</param>
        /// <param name="PaidIn">in which payment mnth year of payment is adjusted.</param>
        /// <param name="ErrMsg">To capture the error message while save data.</param>
        /// <returns>Returns the list of SalaryStructure with emp code and batch id or all batch id</returns>
        public List<SuplementaryMultiple> Import(StandardFilters objStandardFilters, DraroTro.BO.FileUploder objFileUploder, int mnth_year, int PaidIn, ref string ErrMsg, bool DayBaseSuppliment)
        {
            // Expects a header line whose captions map to column codes, one of them "Code",
            // followed by data lines with exactly that many fields. In days-based mode captions
            // come from ImportColumns and values are set as SuplementaryMultiple properties.
            // Otherwise captions come from the salary columns plus "Code" and "New Basic", and
            // values become named column amounts for Save. Errors set ErrMsg and return null,
            // except a header-only file, which returns an empty list.
            string uploadPath = objFileUploder.RootUploadPath;
            string fileName = objFileUploder.savedFileName;
            int lLineNo = 0;
            int iColumnNo = 0;
            Boolean isTrue = true;
            try
            {
                string emp_t_codeCaption = "Code";
                var lstSupplementary = new List<SuplementaryMultiple>();
                var lstColumnCodes = new List<string>();
                DraroTro.BLL.EmployeeManager objEmpManager = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);
                List<DraroTro.BO.Employee> lstEmp = null;

                // Codes are checked only against on-roll employees matching the filters between
                // the start of PaidIn and the end of mnth_year.
                lstEmp = objEmpManager.GetList(objStandardFilters, SylaTec.CommonFunctions.GetStartDateOfMonth(PaidIn), SylaTec.CommonFunctions.GetLastDateOfMonth(mnth_year), SpineDBHelper.SpinePayFilters.EmpSettleType.On_Roll_Emp);
                SalaryColumnManager objSalaryColManager = new SalaryColumnManager(objSpineUserIdentity);
                List<DraroTro.BO.Salary.SalaryColumn> lstSalaryColumn = objSalaryColManager.GetList(0);
                // These two added entries let an amount-based header accept "Code" and "New Basic"
                // alongside the salary column captions.
                lstSalaryColumn.Add(new SalaryColumn() { col_code = "emp_t_code", col_name = "Code" });
                lstSalaryColumn.Add(new SalaryColumn() { col_code = "new_basic", col_name = "New Basic" });

                using (StreamReader objStreamReader = new StreamReader(Path.Combine(uploadPath, fileName)))
                {
                    char _delimiter = '\0';
                    // The delimiter depends on the file name: any name containing ".txt" uses tab,
                    // and every other name uses comma.
                    if (fileName.Contains(".txt"))
                        _delimiter = '\t';// Tab('\t') delimiter for Text Files
                    else
                        _delimiter = ','; // comma delimiter for csv files
                    string headLine = objStreamReader.ReadLine();
                    string[] tmpArray = SylaTec.CommonFunctions.SplitData(headLine, _delimiter);

                    if (!string.IsNullOrEmpty(headLine))
                    {
                        // "Code" is found ignoring case. Every caption is then mapped ignoring
                        // case and surrounding spaces, and the first unknown caption stops the
                        // scan with an error naming it.
                        if (tmpArray.Where(a => a.ToLower() == emp_t_codeCaption.ToLower()).FirstOrDefault() != null)
                        {
                            foreach (string data in tmpArray)
                            {
                                var objCol = new SalaryColumn();
                                if (DayBaseSuppliment)
                                {
                                    objCol = ImportColumns().Where(a => a.col_name.ToLower().Trim() == data.ToLower().Trim()).FirstOrDefault();
                                }
                                else
                                {
                                    objCol = lstSalaryColumn?.Where(x => x.col_name.ToLower().Trim() == data.ToLower().Trim())?.FirstOrDefault();
                                }
                                if (objCol != null)
                                {
                                    lstColumnCodes.Add(objCol.col_code);
                                }
                                else
                                {
                                    isTrue = false;
                                    ErrMsg = "Column '" + data + "' is an invalid column(Either there could be spelling mistake or extra space).";
                                    break;
                                }
                                iColumnNo++;
                            }

                            // lstColumnCodes now lines up by index with the header fields, so
                            // field i of each data line uses lstColumnCodes[i] and caption
                            // tmpArray[i].
                            if (isTrue)
                            {
                                if (!objStreamReader.EndOfStream)
                                {
                                    lLineNo = 1;
                                    while (!objStreamReader.EndOfStream)
                                    {
                                        iColumnNo = 0;
                                        SuplementaryMultiple objSupplementary = null;
                                        string dataLines = objStreamReader.ReadLine();
                                        string[] dataLine = SylaTec.CommonFunctions.SplitData(dataLines, _delimiter);
                                        // A line whose field count differs is skipped when all its
                                        // fields are empty, as with a blank line, and rejected
                                        // otherwise.
                                        if (dataLine.Length == lstColumnCodes.Count)
                                        {

                                            objSupplementary = new SuplementaryMultiple();

                                            foreach (string amt in dataLine)
                                            {
                                                // Every field must be non-empty; an empty field
                                                // fails the whole import, naming the caption and the
                                                // data line.
                                                if (amt != "")
                                                {
                                                    // The "Code" field is resolved to the employee's
                                                    // emp_code and emp_t_code; an unknown code fails the
                                                    // import.
                                                    if (lstColumnCodes[iColumnNo].ToLower() == "emp_t_code")
                                                    {
                                                        var lstGetEmp = lstEmp.Where(a => a.emp_t_code == dataLine[iColumnNo]).FirstOrDefault();
                                                        if (lstGetEmp != null)
                                                        {
                                                            objSupplementary.emp_code = lstGetEmp.emp_code;
                                                            objSupplementary.emp_t_code = lstGetEmp.emp_t_code;
                                                        }
                                                        else
                                                        {
                                                            ErrMsg = string.Format("No such employee code: '{0}' exists, at line no.{1}.", dataLine[0], lLineNo);
                                                            return null;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (objSupplementary != null)
                                                        {
                                                            if (DayBaseSuppliment)
                                                            {
                                                                objSupplementary.GetType().GetProperty(lstColumnCodes[iColumnNo]).SetValue(objSupplementary, Convert.ToDouble(amt));
                                                            }
                                                            else
                                                            {
                                                                // Amount-based values are kept under the trimmed
                                                                // header caption, which Save later matches to a
                                                                // grade column by name.
                                                                objSupplementary.lstSalaryColumn.Add(new SalaryColumn() { col_name = tmpArray[iColumnNo].Trim(), col_amt = Convert.ToDouble(amt) });
                                                            }
                                                        }
                                                        else
                                                        {
                                                            ErrMsg = string.Format("No such employee code: '{0}' exists, at line no.{1}.", dataLine[0], lLineNo);
                                                            return null;
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    ErrMsg = string.Format("Data missing for column '{0}' at line no. {1}.", tmpArray[iColumnNo], lLineNo);
                                                    return null;
                                                }
                                                iColumnNo++;
                                            }
                                        }
                                        else
                                        {
                                            if (dataLine.Where(a => !string.IsNullOrEmpty(a)).FirstOrDefault() != null)
                                            {
                                                ErrMsg = string.Format("Some data is missing at line no. {0}", lLineNo);
                                                return null;
                                            }
                                        }
                                        // Skipped lines add no entry but still advance lLineNo.
                                        if (objSupplementary != null)
                                        {
                                            lstSupplementary.Add(objSupplementary);
                                        }
                                        lLineNo++;
                                    }
                                }
                                else
                                {
                                    ErrMsg = "No data found to upload.";
                                    return lstSupplementary;
                                }
                            }
                            else
                            {
                                return null;
                            }
                        }
                        else
                        {
                            ErrMsg = "'" + emp_t_codeCaption + "' column is not present. Please refer the name in given table.";
                            return null;
                        }
                    }
                    else
                    {
                        ErrMsg = "Column Names(Headings) are not present.";
                        return null;
                    }
                    return lstSupplementary;
                }
            }
            catch (Exception ex)
            {
                // Failures opening or reading the file also land here, reported with the current
                // line and column positions, both one-based.
                Type type = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog(string.Format("Failed to Import Supplementary. input string is not valid at line number {0} and column number {1}", lLineNo + 1, iColumnNo + 1), ex, type);
                ErrMsg = string.Format("Failed to Import Supplementary. input string is not valid at line number {0} and column number {1}", lLineNo + 1, iColumnNo + 1);
                return null;
            }
        }

        /// <summary>
        /// Delete Suplimen(all two form i.e Supplementary & Commit)...
        /// </summary>
        /// <param name="lstSupplementary">list of supplementary object.</param>
        /// <param name="SupType">type of supp i.e. Supplementary or Commit</param>
        /// <param name="SuppBasedOn">source of suppliment (leave/ot etc)</param>
        /// <returns>Returns true if successfull, false if not.</returns>
        public bool Delete(List<SalaryDaysListView> lstSupplementary, string SupType, string SuppBasedOn = "")
        {
            // Deletes through SuplimenDB, where a return of 0 or more counts as success. On
            // success it refreshes reimbursement values for each distinct batch month, passing
            // that month's employee codes as one comma-separated list. A negative return gives
            // false with no refresh, and exceptions are logged and give false.
            try
            {
                int retVal = objSuplimenDB.Delete(lstSupplementary, SupType, SuppBasedOn);
                if (retVal >= 0)
                {
                    var lstMnthYear = lstSupplementary.Select(a => a.objBatchMast.mnth_year).Distinct().ToList();
                    DraroTro.BLL.Reim.ReimMasterManager objManager = new DraroTro.BLL.Reim.ReimMasterManager(objSpineUserIdentity);

                    foreach (var mnthYr in lstMnthYear)
                    {
                        var reimEmpCodes = lstSupplementary.Where(a => a.objBatchMast.mnth_year == (mnthYr)).Select(a => a.emp_code).ToList();
                        objManager.UpdateReimValues(new StandardFilters() { EmployeeID = SylaTec.CsharpHelper.ConvertToCommaSeperatedString(reimEmpCodes) }, SylaTec.CommonFunctions.GetYearFromMnthYear(mnthYr), null, mnthYr);
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Type type = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save Supplementary.", ex, type);
                return false;
            }
        }

        /// <summary>
        /// Loads the list of add emploees which is not in the supplementary.
        /// </summary>
        /// <param name="objStandardFilters">filter object for various conditions</param>
        /// <param name="mnth_year">mnth year of month( example: jan 2015 is 201501 and Nov 2000 is 200011)</param>
        /// <param name="AdjustInMnth_Year">month and year in which arrear is to be adjust.</param>
        /// <param name="SuppDays_ABSLWP">AppSetup : if true it will adjust all employee Days Present into Absent/LWP.</param>
        /// <param name="AdjustSuppDayAbsForMonth">AppSetup : if true it will adjust all employee Days Present into Absent/LWP only for employee whose absent or lwp is marked.</param>
        /// <param name="lstCol_code">List of column to be adjusted into this monts suppliment.</param>
        /// <returns>Returns the list of employees which are not in supplementary.</returns>
        public List<DraroTro.BO.Employee> LoadAddEmployees(StandardFilters objStandardFilters, int mnth_year, int AdjustInMnth_Year, ref string SuppDays_ABSLWP, List<string> lstCol_code, bool AdjustSuppDayAbsForMonth)
        {
            // Returns on-roll employees for the adjust-in month's pay period, annotated for
            // selection. Those with a ProcessType "Y" yearly-arrear row in that month get
            // ApproveStatus "Y". Those already having a supplementary row get
            // IsSupplementaryExist. Com_name lists the selected columns of each employee's grade.
            // When day adjustment applies, other_ame holds absent plus LWP days minus
            // supplementary days already given.
            var lstSalaryColumns = new List<SalaryColumn>();
            List<string> lst;

            SalaryMonthManager objMonthManager = new SalaryMonthManager(objSpineUserIdentity);
            SalaryColumnManager objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
            SalaryStructureManager objStructureManagerY = new SalaryStructureManager(SalaryStructure.SalaryPayType.YearlyArrear, objSpineUserIdentity);
            SalaryStructureManager objStructureManageSuppelimentry = new SalaryStructureManager(SalaryStructure.SalaryPayType.Supplimentary, objSpineUserIdentity);

            List<DraroTro.BO.Salary.SalaryStructure> lstArrearStructure = null;
            List<DraroTro.BO.Salary.SalaryStructure> lstArrs = objStructureManagerY.GetList(objStandardFilters, 0, AdjustInMnth_Year, 0, 0, false, "",0);
            List<DraroTro.BO.Salary.SalaryStructure> objLstArs = lstArrs?.Where(a => a.ProcessType == "Y").ToList();
            List<DraroTro.BO.Salary.SalaryStructure> lstSupss = objLstArs;

            lstSalaryColumns = objSalaryColumnManager.GetList(lstCol_code);
            DraroTro.BO.Salary.SalaryMonth mth = objMonthManager.GetItem(AdjustInMnth_Year);
            // The period comes from the salary month's DtFrom1 and DtTo1 when a month record
            // exists, otherwise from the calendar month.
            var mthfromdt = mth != null ? mth.DtFrom1 : SylaTec.CommonFunctions.GetStartDateOfMonth(AdjustInMnth_Year);
            var mthtodt = mth != null ? mth.DtTo1 : SylaTec.CommonFunctions.GetLastDateOfMonth(AdjustInMnth_Year);
            DraroTro.BLL.EmployeeManager empManager = new DraroTro.BLL.EmployeeManager(objSpineUserIdentity);
            List<DraroTro.BO.Employee> lstEmployees = empManager.GetList(objStandardFilters, mthfromdt, mthtodt, SpineDBHelper.SpinePayFilters.EmpSettleType.On_Roll_Emp);

            if (lstSupss != null && lstEmployees != null)
            {
                foreach (DraroTro.BO.Salary.SalaryStructure employee in lstSupss)
                {
                    lstEmployees.Where(a => a.emp_code == employee.objEmployee.emp_code)?.ToList().ForEach(b => b.ApproveStatus = "Y");
                }
            }
            if (lstEmployees != null)
            {
                // Supplementary rows for mnth_year, type "S", paid in AdjustInMnth_Year, mark the
                // employees that already have a supplement; only codes present in lstEmployees are
                // kept.
                lstArrearStructure = objStructureManageSuppelimentry.GetList(objStandardFilters, 0, mnth_year, 0, 0, false, "S", AdjustInMnth_Year);
                lstSupss = lstArrearStructure?.ToList();

                if (lstSupss != null && lstSupss.Count > 0)
                {
                    List<int> lstExistSupEmpCode = lstSupss.Select(b => b.objEmployee.emp_code).ToList();
                    List<int> lstEmpCode = lstEmployees.Select(b => b.emp_code).ToList();
                    lstExistSupEmpCode = lstExistSupEmpCode.Where(x => lstEmpCode.Contains(x)).ToList();

                    if (lstSupss != null && lstSupss.Count > 0)
                    {
                        lstEmployees.Where(x => lstExistSupEmpCode.Contains(x.emp_code))?.ToList().ForEach(a =>
                        {
                            a.IsSupplementaryExist = true;
                        });
                    }
                }

                // Com_name receives the trimmed names of those selected columns (from lstCol_code)
                // whose grade matches the employee's GradeId, joined by
                // ConvertToCommaSeperatedString.
                foreach (DraroTro.BO.Employee emp in lstEmployees)
                {
                    lst = new List<string>();
                    var selectedSalColumns = lstSalaryColumns.Where(x => x.objGrade.GradeId == emp.GradeId).ToList();
                    foreach (DraroTro.BO.Salary.SalaryColumn cl in selectedSalColumns)
                    {
                        lst.Add(cl.col_name.Trim());
                    }
                    lstEmployees.Where(a => a.emp_code == emp.emp_code).FirstOrDefault().Com_name = SylaTec.CsharpHelper.ConvertToCommaSeperatedString(lst);
                }
            }

            SpinePayCommon.BLL.AppSetUpManager objmanager = new SpinePayCommon.BLL.AppSetUpManager(objSpineUserIdentity);
            // The setup value goes back to the caller through the ref parameter whether or not day
            // adjustment runs. Adjustment runs when that setup is "1" or AdjustSuppDayAbsForMonth
            // is true; the single | evaluates both sides, which here only compares values.
            SuppDays_ABSLWP = objmanager.GetItem("Process", "SuppDays_ABSLWP").SetupValue;
            if ((SuppDays_ABSLWP == "1") | AdjustSuppDayAbsForMonth)
            {
                List<DraroTro.BO.Salary.SalaryStructure> objTmpLst;
                List<DraroTro.BO.Salary.SalaryStructure> m_SupViewMain;

                objTmpLst = null;
                m_SupViewMain = null;
                // Uses supplementary rows for mnth_year from any paid-in month (0) with positive
                // days present, and yearly-arrear rows for mnth_year with ProcessType "Y".
                List<DraroTro.BO.Salary.SalaryStructure> lstSupss1 = objStructureManageSuppelimentry.GetList(objStandardFilters, 0, mnth_year, 0, 0, false, "S",0);
                objTmpLst = lstSupss1?.Where(x => x.day_present > 0).ToList();
                List<DraroTro.BO.Salary.SalaryStructure> lstMonthlys = objStructureManagerY.GetList(objStandardFilters, 0, mnth_year, 0, 0, false, "",0);
                m_SupViewMain = lstMonthlys?.Where(a => a.ProcessType == "Y").ToList();

                // With AdjustSuppDayAbsForMonth, only arrear rows with absent plus LWP above 0
                // count. If none remain, the method returns null instead of a list.
                if (AdjustSuppDayAbsForMonth)
                {
                    m_SupViewMain = m_SupViewMain?.Where(x => (x.day_absent + x.leave_wo_pay) > 0).ToList();

                    if (m_SupViewMain == null || m_SupViewMain.Count == 0)
                    {
                        return null;
                    }
                }

                if (m_SupViewMain != null && lstEmployees != null)
                {
                    // Each matching employee gets WebPass "P", and other_ame is set to the arrear
                    // row's LWP plus absent days.
                    foreach (DraroTro.BO.Salary.SalaryStructure employee in m_SupViewMain)
                    {
                        lstEmployees.Where(a => a.emp_code == employee.objEmployee.emp_code)?.ToList().ForEach(b =>
                        {
                            b.WebPass = "P";
                            b.other_ame = Convert.ToDecimal(employee.leave_wo_pay + employee.day_absent);
                        });
                    }

                    // Days already granted in earlier supplements are summed per employee and
                    // subtracted. For example, 3 absent or LWP days with 1 supplementary day
                    // present leaves 2.
                    if (objTmpLst != null && objTmpLst.Count > 0)
                    {
                        List<int> objCol = objTmpLst.Select(x => x.objEmployee.emp_code).Distinct().ToList();

                        foreach (int emp_code in objCol)
                        {
                            if (lstEmployees.Any(x => x.emp_code == emp_code))
                            {
                                DraroTro.BO.Employee empObj = lstEmployees.Where(x => x.emp_code == emp_code).FirstOrDefault();
                                var z = empObj.other_ame;
                                decimal supplementaryDaysPresent = Convert.ToDecimal(objTmpLst.Where(x => x.objEmployee.emp_code == emp_code)?.Sum(x => x.day_present));
                                empObj.other_ame = z - supplementaryDaysPresent;
                            }
                        }
                    }
                    // With AdjustSuppDayAbsForMonth, only employees with days still to adjust
                    // remain; a value of 0 or less drops the employee.
                    if (AdjustSuppDayAbsForMonth)
                    {
                        lstEmployees = lstEmployees.Where(x => x.other_ame > 0).ToList();
                    }
                }
            }
            return lstEmployees;
        }

        /// <summary>
        /// Loads the list of employees. which is in the supplementary.
        /// </summary>
        /// <param name="objStandardFilters">filter object for various conditions</param>
        /// <returns>Returns the list of employees which are in supplementary.</returns>
        public List<object> LoadSuplimenEditEmployees(StandardFilters objStandardFilters, ref int totalRecords)
        {
            // SuplimenDB fills the caller's totalRecords, and the empty list created first is
            // replaced by the database result.
            List<object> lstSalaryStructure = new List<object>();
            lstSalaryStructure = objSuplimenDB.GetSuplimenEditEmployeesList(objStandardFilters, ref totalRecords);
            return lstSalaryStructure;

        }
        /// <summary>
        /// Get salary columns of DayBaseSuppliment : SalaryProcessEmployeeListView .... 
        /// </summary>
        /// <returns>Returns the list of columns</returns>
        public List<DraroTro.BO.Salary.SalaryColumn> ImportColumns()
        {
            // Header captions accepted by a days-based import, each paired with the
            // SuplementaryMultiple property it sets. "Code" maps to emp_t_code, which Import
            // treats as an employee lookup rather than a property write. Matching against these
            // captions ignores case and surrounding spaces.
            var lstSalaryColumn = new List<SalaryColumn>();
            lstSalaryColumn.Add(new SalaryColumn() { col_code = "emp_t_code", col_name = "Code" });
            lstSalaryColumn.Add(new SalaryColumn() { col_code = "day_present", col_name = "Days Present" });
            lstSalaryColumn.Add(new SalaryColumn() { col_code = "leave_wo_pay", col_name = "ABS/LWP" });
            lstSalaryColumn.Add(new SalaryColumn() { col_code = "paid_holiday", col_name = "Paid Holidays" });
            lstSalaryColumn.Add(new SalaryColumn() { col_code = "PLEnch", col_name = "PL Ench" });
            lstSalaryColumn.Add(new SalaryColumn() { col_code = "ot_hours", col_name = "OT Hours" });
            lstSalaryColumn.Add(new SalaryColumn() { col_code = "shift_1", col_name = "Shift 1" });
            lstSalaryColumn.Add(new SalaryColumn() { col_code = "shift_2", col_name = "Shift 2" });
            lstSalaryColumn.Add(new SalaryColumn() { col_code = "shift_3", col_name = "Shift 3" });
            lstSalaryColumn.Add(new SalaryColumn() { col_code = "not_hours", col_name = "Late Hours" });
            return lstSalaryColumn;
        }
        /// <summary>
        /// Reports whether the year of period has both a tax limit and at least one tax slab. It
        /// tries slabs with 0 as the second GetList argument, then with 1. The limit is read once
        /// and must be present in both tries, and any exception gives false.
        /// </summary>
        public bool IsTaxSlabTaxLimitExist(int period)
        {
            try
            {
                bool flag = false;
                List<DraroTro.BO.Tax.TaxSlab> lstNewSlabs = null;
                DraroTro.BO.Tax.TaxLimits objNewLimit = null;
                DaldeNix.BLL.Tax.TaxSlabManager objTaxSlabManager = new DaldeNix.BLL.Tax.TaxSlabManager(objSpineUserIdentity);
                DaldeNix.DAL.Tax.ExpensesDB objExpensesDB = new DaldeNix.DAL.Tax.ExpensesDB(mCompanyCode, objSpineUserIdentity);

                lstNewSlabs = objTaxSlabManager.GetList(SylaTec.CommonFunctions.GetYearFromMnthYear(period), default(byte));
                objNewLimit = objExpensesDB.GetTaxLimit(SylaTec.CommonFunctions.GetYearFromMnthYear(period));
                if (lstNewSlabs != null && lstNewSlabs.Count > 0 && objNewLimit != null)
                {
                    flag = true;
                }
                else
                {
                    lstNewSlabs = objTaxSlabManager.GetList(SylaTec.CommonFunctions.GetYearFromMnthYear(period), 1);
                    if (lstNewSlabs != null && lstNewSlabs.Count > 0 && objNewLimit != null)
                    {
                        flag = true;
                    }
                }

                return flag;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }
}
