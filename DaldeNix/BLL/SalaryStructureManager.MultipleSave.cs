/*
 * Saves salary structures in bulk from a grid that holds one employee per row, and can run in a
 * maker, checker or reviewer mode. For each row it reads the employee's fields and pay amounts,
 * fills an existing or new salary structure object, and reloads the single-employee grid with that
 * structure. It then saves through SaveSalaryStructure and records the maker/checker step. The
 * single-employee grid and the instance fields tabName and objSalaryStructureDB are shared with
 * those helpers, so each row is processed strictly in turn. Notification mails go out only after
 * every row has been processed without an early return.
 */
using System;
using System.Data;
using System.Collections.Generic;
using SpinePayCommon.DAL;
using DaldeNix.DAL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.BO.Salary.ListView;
using DraroTro.DAL;
using DraroTro.BLL;
using FarPoint.Mvc.Spread;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using SpineDBHelper;
using SylaTec;
using System.Linq;

namespace DaldeNix.BLL{
    public partial class SalaryStructureManager{

        /// <summary>
        /// Returns 1 when every row is handled and -1 at the first failure. Rows processed before
        /// the failing row have already been through SaveSalaryStructure. ErrMsg receives the
        /// failure text, or a budget warning on success.
        /// </summary>
        public int SaveMultipleSalaryStructure(FpSpread FpSpreadAllEmployees, FpSpread FpSpreadSingleEmployee, string makerCheckerType,string saveType, ref string ErrMsg, bool saveBudgetExceed)
        {
            try
            {
                string budgetMsg = "";

                int grade = 0;
                int slipSrNoColIndex = 0;
                // editIndex is the currency column and catColIndex is the first pay-component
                // column. Maker, checker and reviewer grids carry one more leading column, so both
                // indexes shift right by one.
                int editIndex = 8;
                int catColIndex = 9;

                if (makerCheckerType == ("C") | makerCheckerType == ("M") || makerCheckerType == ("R"))
                {
                    editIndex = 9;
                    catColIndex = 10;
                }


                // objSalaryPayDB is reassigned here, and SaveSalaryStructure may also rely on it.
                DaldeNix.DAL.SalaryProcessDB objSalaryProcessDB = new DaldeNix.DAL.SalaryProcessDB(this.mCompanyCode);

                objSalaryPayDB = new DaldeNix.DAL.SalaryStructureDB(SalaryStructure.SalaryPayType.FixedComponent, objSpineUserIdentity);
                SalaryColumnManager objColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                SpinePayCommon.BLL.ColumnSetupManager objColumnSetupManager = new SpinePayCommon.BLL.ColumnSetupManager(objSpineUserIdentity);
                SpinePayCommon.BLL.UserSpineManager objUserManager = new SpinePayCommon.BLL.UserSpineManager(objSpineUserIdentity);

                SpineEmail objEmail = new SpineEmail();

                string msgErr = string.Empty;

                DraroTro.BLL.CurrencyManager objCurrencyMan = new DraroTro.BLL.CurrencyManager(objSpineUserIdentity);
                // Only non-retired currencies are kept. A currency id not found in this list is
                // treated as retired during the per-row check.
                List<Currency> objCurrency = objCurrencyMan.GetList()?.Where(x => x.IsRetire == 0)?.ToList();

                objAppSetUpDB = new AppSetUpDB(this.mCompanyCode);
                List<AppSetUp> objAppSetup = objAppSetUpDB.GetList("Process", false);
                List<SpinePayCommon.BO.ColumnSetup> objColumnSetups = objColumnSetupManager.GetList(false);
                List<DraroTro.BO.Salary.SalaryColumn> objColumns = null;

                objAppSetUpDB = new AppSetUpDB(this.mCompanyCode);
                // A setting whose leading numeric value is nonzero makes reviewerReq true.
                bool reviewerReq = Convert.ToBoolean(Microsoft.VisualBasic.Conversion.Val(objAppSetUpDB.GetItem("Masters", "ReviewerReq")?.SetupValue??""));

                // Both maps are keyed by the plant code from column 5 and hold the user email from
                // column 6. Add throws on a repeated plant code; inside the row loop this lands in
                // the inner catch, which returns -1.
                Dictionary<string, string> plantIdByUserMails = new Dictionary<string, string>();
                Dictionary<string, string> plantIdDstockMails = new Dictionary<string, string>();

                EmployeeDB objEmpManager = new EmployeeDB(mCompanyCode, objSpineUserIdentity, null);
                List<Employee> ListoEmployees = new List<Employee>();
                    
                // The full employee list is fetched only in maker, checker or reviewer mode.
                // Otherwise SaveSalaryStructure receives an empty list.
                if (makerCheckerType == "M" || makerCheckerType == "C" || makerCheckerType == "R")
                {
                    ListoEmployees = objEmpManager.GetEmployeeList();
                }
                for (int rowIndex = 0; rowIndex < FpSpreadAllEmployees.Rows.Count; rowIndex++)
                {

                    string temp_plantAccess = SylaTec.SpreadFunctions.GetCellValue<string>(FpSpreadAllEmployees, rowIndex, 5);                       //plantcode
                    int temp_emp_code = SylaTec.SpreadFunctions.GetCellValue<int>(FpSpreadAllEmployees, rowIndex, 1);                         //emp_code
                    string temp_useremail = SylaTec.SpreadFunctions.GetCellValue<string>(FpSpreadAllEmployees, rowIndex, 6);                         //email
                    double temp_netAmount = SylaTec.SpreadFunctions.GetCellValue<double>(FpSpreadAllEmployees, rowIndex, catColIndex);
                    string temp_emp_t_code = SylaTec.SpreadFunctions.GetCellValue<string>(FpSpreadAllEmployees, rowIndex, 7);                       //emp_t_code
                    string temp_emmployeename = SylaTec.SpreadFunctions.GetCellValue<string>(FpSpreadAllEmployees, rowIndex, 8);                    //employeename


                    // A maker submitting with saveType "S" queues a mail for the row's plant.
                    if (makerCheckerType == "M" && !string.IsNullOrWhiteSpace(saveType) && saveType == "S")
                    {
                        plantIdByUserMails.Add(temp_plantAccess, temp_useremail);
                    }
                    // In checker or reviewer mode, column 8 holds the decision: "Y" sets saveType
                    // "A", "N" clears it, and an empty cell sets "R". saveType is the method
                    // parameter and carries over between rows, so a row matching none of these
                    // keeps the previous row's value.
                    if ((makerCheckerType == "C" || makerCheckerType == "R") && !string.IsNullOrWhiteSpace(temp_emmployeename) && temp_emmployeename == "Y")
                    {
                        saveType = "A";
                        plantIdByUserMails.Add(temp_plantAccess, temp_useremail);
                    }

                    else if ((makerCheckerType == "C" || makerCheckerType == "R") && !string.IsNullOrWhiteSpace(temp_emmployeename) && temp_emmployeename == "N")
                    {
                        saveType = "";
                    }
                    else if ((makerCheckerType == "C" || makerCheckerType == "R") && temp_emmployeename == "")
                    {
                        saveType = "R";
                        plantIdDstockMails.Add(temp_plantAccess, temp_useremail);
                    }


                    try
                    {
                        //Get Respective grade for each employee and load the grade related columns
                        if (grade != SylaTec.SpreadFunctions.GetCellValue<int>(FpSpreadAllEmployees, rowIndex, 2))
                        {
                            grade = SylaTec.SpreadFunctions.GetCellValue<int>(FpSpreadAllEmployees, rowIndex, 2);
                            objColumns = objColumnManager.GetList(grade);
                        }
                        //Clear and Reload the columns before filling salary structure values
                        FpSpreadSingleEmployee.Rows.Remove(0, FpSpreadSingleEmployee.Rows.Count);
                        FpSpreadSingleEmployee.Columns.Remove(0, FpSpreadSingleEmployee.Columns.Count);
                        salarySpreadLoad(FpSpreadSingleEmployee);

                        // Get the salary Structure based on the employee code or load new Structure
                        SalaryStructure objSalaryStructure = objSalaryPayDB.GetList(null, temp_emp_code)?.Find(a => a.objEmployee.emp_code == temp_emp_code);
                        if (objSalaryStructure == null)
                        {
                            GradeManager objGradeManager = new GradeManager(objSpineUserIdentity);
                            objSalaryStructure = new SalaryStructure();
                            objSalaryStructure.objEmployee.emp_code = temp_emp_code;
                            objSalaryStructure.objGrade = objGradeManager.GetItem(grade);
                        }
                        //assign values to the Salary Structure from the Spread
                        objSalaryStructure.month_daily = temp_emp_t_code;
                        objSalaryStructure.Checker = temp_emmployeename;

                        if (SpinePayFilters.currencyRequired)
                        {
                            int? prevCurrencyId = objSalaryStructure.CurrencyId;
                            // A currency cell of 0 means no currency and is stored as null.
                            objSalaryStructure.CurrencyId = Convert.ToInt32(SylaTec.SpreadFunctions.GetCellValue<int>(FpSpreadAllEmployees, rowIndex, editIndex));
                            objSalaryStructure.CurrencyId = (objSalaryStructure.CurrencyId == 0) ? null : objSalaryStructure.CurrencyId;
                            // The retired check runs only when the currency changed to a non-null
                            // id. An unchanged id is accepted even if that currency has since been
                            // retired.
                            if (prevCurrencyId != objSalaryStructure.CurrencyId && objSalaryStructure.CurrencyId != null)
                            {
                                List<Currency> tempCurr = objCurrency.Where(x => x.CurrencyId == Convert.ToInt32(objSalaryStructure.CurrencyId)).ToList();
                                if (tempCurr?.Count() == 0)
                                {
                                    ErrMsg = "Failed to save Multiple Salary Structure for the Employee Code : " + objSalaryStructure.objEmployee.emp_t_code + ". Retired Currency selected.";
                                    return -1;
                                }
                            }
                        }
                        // Each column from catColIndex onward maps to a SalaryStructure property
                        // through its header tag, set by reflection. A tag with no matching
                        // property makes GetProperty return null. The resulting exception is
                        // caught by the inner catch, and the method returns -1.
                        for (int index = catColIndex; index < FpSpreadAllEmployees.Columns.Count; index++)
                        {
                            string printTag = SylaTec.SpreadFunctions.GetColumnHeaderTag(FpSpreadAllEmployees, index);

                            if (printTag == "mda_point" || printTag == "plb_point" || printTag == "cri_point" || printTag == "tot_day" || printTag == "day_present")//Added for daywise basic
                                objSalaryStructure.GetType().GetProperty(printTag).SetValue(objSalaryStructure, SylaTec.SpreadFunctions.GetCellValue<double>(FpSpreadAllEmployees, rowIndex, index));
                            else if (printTag == "SlipSrNo")
                            {
                                // The SlipSrNo column is not a property. Only its position is
                                // remembered so the head id can be read after the loop.
                                slipSrNoColIndex = index;
                                continue;
                            }
                            else
                            {
                                objSalaryStructure.GetType().GetProperty(printTag).SetValue(objSalaryStructure, SylaTec.SpreadFunctions.GetCellValue<double>(FpSpreadAllEmployees, rowIndex, index));
                            }
                        }

                        //In case of MakerChecker SlipSrNo is the one which contains head_id of respective salary structure, in that 
                        // we are sending same head_id into the objSalaryStructure.headid so that update query will work 
                        int headid = SylaTec.SpreadFunctions.GetCellValue<int>(FpSpreadAllEmployees, rowIndex, slipSrNoColIndex);

                        // The first employee-pay listing row for this employee, or null, is passed
                        // to salarySpreadFill.
                        SalaryProcessEmployeeListView objEmplyeesalarysite = objSalaryProcessDB.SalaryProcessEmployeeList(null, 0, temp_emp_code, "emppay", false).FirstOrDefault();

                        
                        // salarySpreadFill must succeed before saving. A false result stops the
                        // batch with -1.
                        if (salarySpreadFill(FpSpreadSingleEmployee, objColumns, objEmplyeesalarysite, objSalaryStructure, objColumnSetups, objAppSetup))
                            {
                                // headid is passed by ref, so SaveSalaryStructure can update it
                                // before SaveSalaryMakerChecker uses it. An empty mode is passed
                                // as "Bulk".
                                int sqlReturn = SaveSalaryStructure(FpSpreadSingleEmployee, temp_emp_code, temp_emp_t_code, objSalaryStructure.CurrencyId, ref headid, ref budgetMsg, saveBudgetExceed, makerCheckerType != "" ? makerCheckerType : "Bulk", false,saveType,ListoEmployees);
                                // A checker approval saves the same grid a second time under
                                // tabName "EmpPay". It uses a fresh objSalaryStructureDB, which is
                                // provider-based when genrateSalaryStructforHRMS is set. tabName
                                // is restored afterwards so that later rows use the original tab.
                                if (sqlReturn > 0 && makerCheckerType == "C" && !string.IsNullOrWhiteSpace(temp_emmployeename) && temp_emmployeename == "Y")
                                {
                                    string tempTab = tabName;
                                    if (genrateSalaryStructforHRMS)
                                    {
                                        objSalaryStructureDB = new SalaryStructureDB(provider, SalaryStructure.SalaryPayType.FixedComponent, objSpineUserIdentity, dbType);
                                    }
                                    else
                                    {
                                        objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.FixedComponent, objSpineUserIdentity);
                                    }
                                    tabName = "EmpPay";
                                    sqlReturn = SaveSalaryStructure(FpSpreadSingleEmployee, temp_emp_code, temp_emp_t_code, objSalaryStructure.CurrencyId, ref headid, ref budgetMsg, saveBudgetExceed, makerCheckerType != "" ? makerCheckerType : "Bulk", false, saveType, ListoEmployees);
                                    tabName = tempTab;

                                }
                                // A budget-limit message is passed back but does not stop the
                                // batch. Each later row that triggers one overwrites ErrMsg.
                                if (sqlReturn > 0 && budgetMsg.Contains("Budget limit"))
                                {
                                    ErrMsg = budgetMsg;
                                }
                                // The maker/checker step is recorded with the possibly updated
                                // headid, and only in a non-empty mode.
                                if (sqlReturn > 0 && !String.IsNullOrEmpty(makerCheckerType))
                                {
                                    SaveSalaryMakerChecker(temp_emp_code, makerCheckerType, saveType, headid);
                                }
                                // A result of exactly 0 matches none of these branches, so the
                                // loop moves on to the next row without logging or stopping.
                                if (sqlReturn < 0)
                                {
                                    UserLog log = new UserLog();
                                    log.ModuleId = "Salary Structure (Bulk)";
                                    // The log module depends on mode and decision. For example,
                                    // checker mode with saveType "R" logs "Salary Structure
                                    // (Rejected)".
                                    if (makerCheckerType == "C" && saveType == "A")
                                    {
                                        log.ModuleId = "Salary Structure (Approved)";
                                    }
                                    else if (makerCheckerType == "C" && saveType == "R")
                                    {
                                        log.ModuleId = "Salary Structure (Rejected)";
                                    }
                                    else if (makerCheckerType == "M")
                                    {
                                        log.ModuleId = "Salary Structure (Proposed)";
                                    }

                                    log.ActionId = 1;
                                    log.Remarks = string.Format("{0} : failed to Save Multiple Salary Structure for emp_code : {1}", log.ModuleId, temp_emp_code);
                                    AddLog(log);
                                    ErrMsg = "Failed to Save Multiple Salary Structure" + string.Format(" for the Grade : {0} and for the Employee Code : {1}", objSalaryStructure.objGrade.grade, objSalaryStructure.objEmployee.emp_t_code);
                                    ErrMsg = ErrMsg + (!string.IsNullOrEmpty(budgetMsg) ? ", " + budgetMsg : "");
                                    return -1;
                                }
                            

                        }
                        else
                        {
                            ErrMsg = "Failed to save Multiple Salary Structure" + string.Format(" for the Grade : {0} and for the Employee Code : {1}", objSalaryStructure.objGrade.grade, objSalaryStructure.objEmployee.emp_t_code);
                            return -1;
                        }
                    }
                    catch (Exception)
                    {
                        // Unlike the failed-save path, this log marks every checker-mode failure
                        // as Approved, whatever saveType holds.
                        UserLog log = new UserLog();
                        log.ModuleId = "Salary Structure (Bulk)";
                        if (makerCheckerType == "C")
                        {
                            log.ModuleId = "Salary Structure (Approved)";
                        }
                        else if (makerCheckerType == "M")
                        {
                            log.ModuleId = "Salary Structure (Proposed)";
                        }

                        log.ActionId = 1;
                        log.Remarks = string.Format("{0} : failed to Save Multiple Salary Structure for emp_code : {1}", log.ModuleId, temp_emp_code);
                        AddLog(log);

                        return -1;
                    }
                }
                // Mails are sent once, after every row has been processed: the approval list and
                // the rejection list, grouped by plant.
                MakerReviewerCheckerMail(plantIdByUserMails, plantIdDstockMails, makerCheckerType);
                return 1;
            }
            catch (Exception ex)
            {
                // This catches failures outside the row loop, such as loading setup data or
                // currencies. It logs them through ExceptionHandler instead of the user log.
                Type type = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Save Multiple Salary Structure.", ex, type, ExceptionHandler.ExceptionType.Error);
                return -1;
            }
        }
    }
}
