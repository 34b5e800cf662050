/*
 * Builds an employee's salary structure from a spreadsheet grid, checks it against budget limits
 * when budgeting is switched on, saves it, and writes a user log entry. Grid cells are copied onto
 * a SalaryStructure object by property name. Organisational ids are then taken from the employee
 * record, and those same ids drive the per-area budget lookups. A restricted budget breach blocks
 * the save and returns -1, while an unrestricted one only sets a warning message. The method reads
 * class state (objSalaryStructureDB, tabName, mCompanyCode, fromAddress, objSpineUserIdentity) and
 * assigns objBudgetManager and objBudgetDB.
 */
using FarPoint.Mvc.Spread;
using SylaTec;
using SpineDBHelper;
using SpineEssData;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BLL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.DAL;
using DaldeNix.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;

namespace DaldeNix.BLL
{
    //To save salary structure information in database

    public partial class SalaryStructureManager
    {

        /// <summary>
        /// Returns the value from objSalaryStructureDB.Save, or -1 when a restricted budget check
        /// blocks the save or the main block throws. slipSrNo is written back through the ref
        /// parameter. errorMsg is set only by the budget checks, so a -1 with an empty message
        /// points to the exception path. saveIfBudgetExtends skips every budget check. isImport
        /// suppresses logging.
        /// </summary>
        public int SaveSalaryStructure(FpSpread FpSpread1, int emp_code, string
            month_daily, int? CurrencyId, ref int slipSrNo, ref string errorMsg, bool saveIfBudgetExtends = false, string SalStructType = "", bool isImport = false, string saveType = "", List<Employee> lstEmployees = null)
        {
            // Decided before anything is saved, this flag only chooses between edit and add
            // wording in the log and its ActionId; it does not change how the record is saved.
            bool editFlag = objSalaryStructureDB.CheckIfExists(emp_code, 0, slipSrNo);
            #region variable declaration

            bool resBudgetBool = false;
            bool emailBool = false;
            bool saveBool = true;
            bool saveBudget = false;

            string resBudgetAmt = "";


            double BudgetExpAmt = 0;
            double BudgetAmountConsumed = 0;


            int result = 0;
            List<BudgetBase> lstBudArea = new List<BudgetBase>();

            AppSetUpDB objAppSetupDB = new AppSetUpDB(mCompanyCode);
            // Val turns a missing or empty setting into 0, which converts to false; any non-zero
            // number such as "1" converts to true. When false, the reviewer-specific log labels
            // and remarks are never chosen.
            bool iscommentsreq = System.Convert.ToBoolean(Microsoft.VisualBasic.Conversion.Val((objAppSetupDB.GetItem("Masters", "ReviewerReq")?.SetupValue ?? "")));

            // Check whether the current tab is emppay_proposed.
            // emppay_proposed means its new .i.e editflag should be false so that Can Sys log save properly.
            // At the time of saving its always inserting the record means editflag=false.

            if (tabName.ToLower() == "emppay_proposed")
            {
                // Only a proposed-tab save with no slip number is forced to count as new; a
                // proposed save with an existing slip number keeps the looked-up flag.
                if (slipSrNo == 0)
                {
                    editFlag = false;
                }
            }
            #endregion
            EmployeeManager empMgr = new EmployeeManager(objSpineUserIdentity);
            // objEmpInfo is used below for the organisational ids, the budget company id and every
            // log remark, including the one in the catch block.
            Employee objEmpInfo = empMgr.GetItem(emp_code);

            objAppSetupDB = new AppSetUpDB(mCompanyCode);

            // Setup values are compared as strings, so only an exact "1" enables a feature.
            // Everything in the budget block depends on BudgExpenditure being "1"; otherwise
            // resBudgetAmt stays empty and all budget checks below are skipped.
            List<AppSetUp> lstSetup = objAppSetupDB.GetList("Budget", false);
            if (lstSetup != null)
                if (lstSetup.Where(x => x.SetupType == "BudgExpenditure").Select(x => x.SetupValue).FirstOrDefault() == "1")
                {
                    if (lstSetup.Where(x => x.SetupType == "BudgExpenditure_Email").Select(x => x.SetupValue).FirstOrDefault() == "1")
                        emailBool = true;

                    if (lstSetup.Where(x => x.SetupType == "BudgExpenditure_Restrict").Select(x => x.SetupValue).FirstOrDefault() == "1")
                        resBudgetBool = true;

                    // resBudgetAmt holds the name of a SalaryStructure property; that property's
                    // value is the amount counted against the budget.
                    resBudgetAmt = lstSetup.Where(x => x.SetupType == "BudgExpenditureAmt").Select(x => x.SetupValue).FirstOrDefault();
                    objBudgetManager = new BudgetManager(objSpineUserIdentity);
                    objBudgetDB = new BudgetDB(mCompanyCode);

                    // The budget areas listed here are walked one by one by the per-area check,
                    // and as a whole by the overall check.
                    lstBudArea = objBudgetDB.GetBudgetBaseList();

                    // The overall budget comparison runs only when this returns true; the per-area
                    // check does not depend on it.
                    saveBudget = objBudgetManager.IsBudgetMasterExist();
                }

            try
            {
                var item = new DraroTro.BO.Salary.SalaryStructure();

                // Each grid row holds up to three tag/value pairs, in columns 0-1, 2-3 and 4-5.
                // The tag is a property name on SalaryStructure. For example, a row with tag X in
                // column 0 and 1500 in column 1 sets property X to 1500.0. When no property
                // matches the tag, GetProperty returns null and ?. skips the pair. A matching
                // property that is not a double makes SetValue throw, which lands in the catch
                // block.
                for (int i = 0; i < FpSpread1.Rows.Count; i++)
                {
                    item.GetType().GetProperty(SpreadFunctions.GetCellTag(FpSpread1, i, 0))?.SetValue(item, SpreadFunctions.GetCellValue<double>(FpSpread1, i, 1));
                    item.GetType().GetProperty(SpreadFunctions.GetCellTag(FpSpread1, i, 2))?.SetValue(item, SpreadFunctions.GetCellValue<double>(FpSpread1, i, 3));
                    item.GetType().GetProperty(SpreadFunctions.GetCellTag(FpSpread1, i, 4))?.SetValue(item, SpreadFunctions.GetCellValue<double>(FpSpread1, i, 5));
                }
                item.month_daily = month_daily;
                // Column 6 holds single values at fixed row indexes. The mda point is read from
                // row cTotColumns rather than from a literal row number.
                item.mda_point = SpreadFunctions.GetCellValue<int>(FpSpread1, cTotColumns, 6);
                item.cri_point = SpreadFunctions.GetCellValue<int>(FpSpread1, 27, 6);
                item.plb_point = SpreadFunctions.GetCellValue<int>(FpSpread1, 26, 6);
                item.tot_day = SpreadFunctions.GetCellValue<double>(FpSpread1, 2, 6);
                item.wkly_off = SpreadFunctions.GetCellValue<double>(FpSpread1, 12, 6);
                item.basic = SpreadFunctions.GetCellValue<double>(FpSpread1, 1, 6);
                item.new_basic = SpreadFunctions.GetCellValue<double>(FpSpread1, 0, 6);
                item.day_present = SpreadFunctions.GetCellValue<double>(FpSpread1, 3, 6);
                item.objEmployee = objEmpInfo;
                // The organisational ids come from the employee record, not the grid. A
                // designation, division, unit, group or category that the employee lacks is
                // stored as the default value.
                item.objGrade.GradeId = item.objEmployee.GradeId;
                // These ids are read by the budget area switch below, so each area's limit is
                // looked up for the employee's own grade, branch, department and so on.
                item.objBranch.BranchId = item.objEmployee.BranchId;
                item.objDepartment.DeptId = item.objEmployee.DeptId;
                item.objDesignation.DesigId = item.objEmployee.DesigId.GetValueOrDefault();
                item.objDivision.DivisionId = item.objEmployee.DivisionId.GetValueOrDefault();
                item.objEmpUnit.UnitID = item.objEmployee.UnitID.GetValueOrDefault();
                item.objGroup.GroupID = item.objEmployee.GroupId.GetValueOrDefault();
                item.objCategory.CategoryID = item.objEmployee.CategoryID.GetValueOrDefault();

                // The incoming slip number is stored on the item before saving. If the save is
                // skipped, the same number flows back out through the ref parameter.
                item.SlipSrNo = slipSrNo;
                item.CurrencyId = CurrencyId;

                #region setup object

                // The budget checks run only when a budget amount property is configured and the
                // caller has not asked to save regardless of budget.
                if (!string.IsNullOrEmpty(resBudgetAmt))
                {
                    if (item != null)
                        if (!saveIfBudgetExtends)
                        {
                            //Get Amount value
                            BudgetExpAmt = (double)item.GetType().GetProperty(resBudgetAmt).GetValue(item);

                            if (lstSetup != null)
                                if (lstSetup.Where(x => x.SetupType == "BudgExpenditure").Select(x => x.SetupValue).FirstOrDefault() == "1")
                                {
                                    // This falls back to the area list from ListBudgetArea when
                                    // GetBudgetBaseList returned null.
                                    if (lstBudArea == null)
                                        lstBudArea = objBudgetDB.ListBudgetArea();

                                    int BudID = 0;
                                    double BudVal = 0, amtConsumed = 0;
                                    string table = string.Empty, column = string.Empty, ColName = "";
                                    // Each area gets a one-element layGrid naming its FieldId, so
                                    // GetBudgetSalaryAmount totals the salaries for that single
                                    // area.
                                    List<BudgetBase> layGrid = new List<BudgetBase>();

                                    EmployeeDB empDB = new EmployeeDB(mCompanyCode);

                                    // Each budget area's FieldId (1 to 9) selects the table, key
                                    // column and the employee's id for that area. ColName is used
                                    // only to name the area in messages.
                                    foreach (var budArea in lstBudArea)
                                    {
                                        layGrid = new List<BudgetBase>();

                                        /// 1) Company
                                        if (budArea.FieldId == 1)
                                        {
                                            table = "user_info";
                                            column = "Compid";
                                            BudID = Convert.ToInt32(item.objEmployee.Compid);
                                            layGrid.Add(new BudgetBase() { FieldId = budArea.FieldId });
                                            ColName = "Company";
                                        }
                                        /// 2) Grade
                                        if (budArea.FieldId == 2)
                                        {
                                            table = "empgrade";
                                            column = "GradeId";
                                            BudID = item.objGrade.GradeId;
                                            layGrid.Add(new BudgetBase() { FieldId = budArea.FieldId });
                                            ColName = "Grade";
                                        }
                                        /// 3) Branch
                                        if (budArea.FieldId == 3)
                                        {
                                            table = "empbranch";
                                            column = "BranchId";
                                            BudID = item.objBranch.BranchId;
                                            layGrid.Add(new BudgetBase() { FieldId = budArea.FieldId });
                                            ColName = "Branch";
                                        }
                                        /// 4) Department
                                        if (budArea.FieldId == 4)
                                        {
                                            table = "empdept";
                                            column = "DeptId";
                                            BudID = item.objDepartment.DeptId;
                                            layGrid.Add(new BudgetBase() { FieldId = budArea.FieldId });
                                            ColName = "Department";
                                        }
                                        /// 5) Division
                                        if (budArea.FieldId == 5)
                                        {
                                            table = "DivisionMaster";
                                            column = "DivisionId";
                                            BudID = Convert.ToInt32(item.objDivision.DivisionId);
                                            layGrid.Add(new BudgetBase() { FieldId = budArea.FieldId });
                                            ColName = "Division";
                                        }
                                        /// 6) Unit
                                        if (budArea.FieldId == 6)
                                        {
                                            table = "empunit";
                                            column = "UnitID";
                                            BudID = Convert.ToInt32(item.objEmpUnit.UnitID);
                                            layGrid.Add(new BudgetBase() { FieldId = budArea.FieldId });
                                            ColName = "Unit";
                                        }
                                        /// 7) Category
                                        if (budArea.FieldId == 7)
                                        {
                                            table = "empcategory";
                                            column = "CategoryID";
                                            BudID = Convert.ToInt32(item.objCategory.CategoryID);
                                            layGrid.Add(new BudgetBase() { FieldId = budArea.FieldId });
                                            ColName = "Category";
                                        }
                                        /// 8) Group
                                        if (budArea.FieldId == 8)
                                        {
                                            table = "empgroup";
                                            column = "GroupId";
                                            BudID = Convert.ToInt32(item.objGroup.GroupID);
                                            layGrid.Add(new BudgetBase() { FieldId = budArea.FieldId });
                                            ColName = "GroupId";
                                        }
                                        /// 9) Designation
                                        if (budArea.FieldId == 9)
                                        {
                                            table = "DesigMaster";
                                            column = "DesigId";
                                            BudID = Convert.ToInt32(item.objDesignation.DesigId);
                                            layGrid.Add(new BudgetBase() { FieldId = budArea.FieldId });
                                            ColName = "DesigId";
                                        }

                                        // BudVal is the limit stored for this area and id. A value
                                        // of 0 or less means no limit, and the comparison below is
                                        // skipped.
                                        BudVal = empDB.MaxBudCount(table, column, BudID, ref amtConsumed);

                                        double salaryAmount = objSalaryStructureDB.GetBudgetSalaryAmount(layGrid, item, resBudgetAmt);

                                        // The current structure's amount is added to what the area
                                        // already carries. For example, 90,000 already used plus
                                        // 15,000 for this structure gives 105,000, which breaks a
                                        // limit of 100,000.
                                        salaryAmount = salaryAmount + BudgetExpAmt;

                                        if (BudVal > 0 && salaryAmount > BudVal)
                                        {
                                            if (emailBool)
                                            {
                                                SylaTec.SpineEmail objSpineMail = new SylaTec.SpineEmail();
                                                string mailID = string.Empty;
                                                if (!string.IsNullOrEmpty(fromAddress))
                                                    mailID = fromAddress;

                                                string MailCC = string.Empty;
                                                // The mail is started without awaiting the returned
                                                // task, so the save goes on whatever the mail
                                                // outcome.
                                                Task<bool> mailFlag = objSpineMail.SendEmail(mailID, MailCC, "Budget Limit", "Budget limit exceeded for " + ColName + ".", true);
                                            }

                                            // Under restriction the save is blocked and -1 is
                                            // returned. Without it only the warning text is set,
                                            // and the structure is still saved.
                                            if (resBudgetBool)
                                            {
                                                saveBool = false;
                                                result = -1;
                                                errorMsg = "Can not save record as budget limit exceeded for " + ColName + ".";
                                            }
                                            else
                                            {
                                                errorMsg = "Budget limit exceeded for " + ColName + ".";
                                            }

                                            // Checking stops at the first area that breaks its
                                            // limit, so errorMsg names only that area.
                                            break;
                                        }
                                    }
                                }

                            // The overall check runs only when no area blocked the save and a
                            // budget master exists. A per-area warning does not stop it and may be
                            // overwritten by its message.
                            if (lstSetup != null)
                                if ((lstSetup.Where(x => x.SetupType == "BudgExpenditure").Select(x => x.SetupValue).FirstOrDefault() == "1") && saveBool && saveBudget)
                                {
                                    // This totals the salaries across all budget areas together
                                    // and then adds this structure's amount.
                                    BudgetAmountConsumed = objSalaryStructureDB.GetBudgetSalaryAmount(lstBudArea, item, resBudgetAmt);

                                    BudgetAmountConsumed = BudgetAmountConsumed + BudgetExpAmt;

                                    // BudgetExpAmt is reused here: it now holds the overall limit
                                    // returned by GeteAmount rather than this structure's amount.
                                    BudgetExpAmt = objBudgetDB.GeteAmount(lstBudArea, item);

                                    if (BudgetAmountConsumed > BudgetExpAmt)
                                    {
                                        if (resBudgetBool)
                                        {
                                            saveBool = false;
                                            result = -1;
                                            errorMsg = "Can not save record as budget limit exceeded.";
                                        }
                                        else
                                        {
                                            errorMsg = "Budget limit exceeded.";
                                        }
                                    }
                                }
                        }
                }
                #endregion

                //Call this method if save flag is true, save flag may be get false from above composite (budget) code
                if (saveBool)
                    result = objSalaryStructureDB.Save(item);

                // The slip number goes back to the caller whether or not Save ran. When the save
                // was skipped, this is the value that was passed in.
                slipSrNo = item.SlipSrNo;

                // Only a positive save result writes a log, and imports never write one from here.
                if (result > 0 && !isImport)
                {
                    slipSrNo = item.SlipSrNo;
                    objSalaryStructureDB.CheckIfExists(emp_code, 0, slipSrNo);

                    UserLog objLog = new UserLog();
                    // The acting user is found in lstEmployees by UserMapId. When the list is null
                    // or has no match, an empty Employee is used and the name parts of the remarks
                    // come out blank.
                    Employee objEmployee = lstEmployees?.Where(x => x.emp_code == objSpineUserIdentity.UserMapId).FirstOrDefault();
                    if (objEmployee == null)
                    {
                        objEmployee = new Employee();
                    }

                    objLog.ModuleId = "Salary Structure";
                    // The first matching case sets the module label. Reviewer labels need
                    // iscommentsreq, and any combination not listed keeps the plain "Salary
                    // Structure" label.
                    if (SalStructType == "Single")
                        objLog.ModuleId = "Salary Structure (Single)";
                    else if (SalStructType == "M")
                        objLog.ModuleId = "Salary Structure (Proposed)";
                    else if (SalStructType == "C" && saveType == "A")
                        objLog.ModuleId = "Salary Structure (Approved)";
                    else if (SalStructType == "C" && saveType == "R")
                        objLog.ModuleId = "Salary Structure (Rejected)";
                    else if (SalStructType == "R" && saveType == "A" && iscommentsreq == true)
                        objLog.ModuleId = "Salary Structure (Reviewed)";
                    else if (SalStructType == "R" && saveType == "R" && iscommentsreq == true)
                        objLog.ModuleId = "Salary Structure (Reviewed Rejected)";
                    else if (SalStructType == "Bulk")
                        objLog.ModuleId = "Salary Structure (Bulk)";

                    // ActionId 2 marks an edit and 1 marks an add, following editFlag.
                    objLog.ActionId = (byte)(editFlag ? 2 : 1);

                    // The edit cases are tested first, so an edited record never gets submit,
                    // approve or reject wording. For example, with editFlag false, type "M" and
                    // saveType "S", the remark says "submitted for review" when iscommentsreq is
                    // true and "submitted for approval" when it is false.
                    if (editFlag && SalStructType == "C")
                        objLog.Remarks = objLog.ModuleId + " by Checker " + objEmployee.emp_name + " " + objEmployee.emp_t_code + " : record edited for Code : " + objEmpInfo.emp_t_code;
                    else if (editFlag && SalStructType == "R" && iscommentsreq == true)
                        objLog.Remarks = objLog.ModuleId + " by Reviewer " + objEmployee.emp_name + " " + objEmployee.emp_t_code + " : record edited for Code : " + objEmpInfo.emp_t_code;
                    else if (editFlag)
                        objLog.Remarks = objLog.ModuleId + " : record edited for Code : " + objEmpInfo.emp_t_code;
                    else if (SalStructType == "M" && saveType == "S" && iscommentsreq == true)
                        objLog.Remarks = objLog.ModuleId + " by Maker " + objEmployee.emp_name + " " + objEmployee.emp_t_code + ": record submitted for review for Code : " + objEmpInfo.emp_t_code;
                    else if (SalStructType == "M" && saveType == "S")
                        objLog.Remarks = objLog.ModuleId + " by Maker " + objEmployee.emp_name + " " + objEmployee.emp_t_code + ": record submitted for approval for Code : " + objEmpInfo.emp_t_code;
                    else if (SalStructType == "R" && saveType == "A" && iscommentsreq == true)
                        objLog.Remarks = objLog.ModuleId + " by Reviewer " + objEmployee.emp_name + " " + objEmployee.emp_t_code + ": record submitted for approval for Code : " + objEmpInfo.emp_t_code;
                    else if (SalStructType == "R" && saveType == "R" && iscommentsreq == true)
                        objLog.Remarks = objLog.ModuleId + " by Reviewer " + objEmployee.emp_name + " " + objEmployee.emp_t_code + ": record rejected by reviewer for Code : " + objEmpInfo.emp_t_code;
                    else if (!editFlag && SalStructType == "R" && iscommentsreq == true)
                        objLog.Remarks = objLog.ModuleId + " by Reviewer " + objEmployee.emp_name + " " + objEmployee.emp_t_code + ": record added for Code : " + objEmpInfo.emp_t_code;
                    else if (!editFlag && SalStructType == "C")
                        objLog.Remarks = objLog.ModuleId + " by Checker " + objEmployee.emp_name + " " + objEmployee.emp_t_code + ": record added for Code : " + objEmpInfo.emp_t_code;
                    else
                        objLog.Remarks = objLog.ModuleId + " : record added for Code : " + objEmpInfo.emp_t_code;

                    // The tab comparison is case-insensitive because it goes through ToLower.
                    if (saveType == "A" && tabName.ToLower() != "emppay") // Added to avoid log while empowered user is Approving Created record, as multiple logs are getting added in Sys log.
                    { //donot add log
                    }
                    else
                    {
                        AddLog(objLog);
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // The failure log always uses the plain module label and the editFlag wording,
                // whatever SalStructType was passed.
                UserLog objLog = new UserLog();
                objLog.ModuleId = "Salary Structure";
                objLog.ActionId = (Byte)(editFlag ? 2 : 1);
                if (editFlag)
                    objLog.Remarks = objLog.ModuleId + " : failed to edit record for Code : " + objEmpInfo.emp_t_code;
                else
                    objLog.Remarks = objLog.ModuleId + " : failed to add record for Code : " + objEmpInfo.emp_t_code;
                AddLog(objLog);
                // This returns the same -1 as a blocked budget save but leaves errorMsg untouched.
                return -1;
            }
        }

    }
}
