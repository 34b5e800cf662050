/*
 * Loads one employee's salary structure into a FarPoint spread and also builds a salary
 * structure's pay values without a visible grid. salaryStructureSpreadFill reads the stored
 * structure, or builds one from the grade defaults. It reconciles currency, basic and month_daily
 * with its caller through ref parameters, lays out the grid with salarySpreadLoad and fills it
 * with salarySpreadFill. In approval mode it locks the grid when a proposal is pending.
 * GetSalaryStructure runs the same load-then-fill sequence on an in-memory FpSpread and copies
 * each row's values back into numbered properties. Both methods reassign the shared objSalaryPayDB
 * and objAppSetUpDB fields, and both report failures through ErrorMsg.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using SpinePayCommon.DAL;
using DraroTro.BLL;
using DraroTro.BO;
using FarPoint.Web.Spread;
using DraroTro.BO.Salary;
using DraroTro.BO.Salary.ListView;
using DaldeNix.DAL;
using SylaTec;
namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {
        /// <summary>
        /// Returns salarySpreadFill's result, or false after logging any exception. The ref
        /// parameters work both ways: when bFillCall is true, the stored CurrencyId is copied out
        /// to the caller; when it is false, the caller's CurrencyId is written into the structure.
        /// A non-negative basic overrides the stored basic, while a null or negative basic receives
        /// the stored value.
        /// </summary>
        public bool salaryStructureSpreadFill(FarPoint.Mvc.Spread.FpSpread FpSpread1, int emp_code, ref int? CurrencyId, ref double? basic, ref string month_daily, out bool IsApprovalPending, bool bFillCall = false)
        {
            // Assigned before the try so the out parameter has a value even when the catch returns
            // false.
            IsApprovalPending = false;
            try
            {
                int gradeId = 0;
                DaldeNix.DAL.SalaryProcessDB objSalaryProcessDB = new DaldeNix.DAL.SalaryProcessDB(mCompanyCode);
                objSalaryPayDB = new DaldeNix.DAL.SalaryStructureDB(objSalaryPayType, objSpineUserIdentity);
                SalaryColumnManager objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                SpinePayCommon.BLL.ColumnSetupManager objColumnSetupManager = new SpinePayCommon.BLL.ColumnSetupManager(objSpineUserIdentity);
                GradeManager objGradeManager = new GradeManager(objSpineUserIdentity);
                CurrencyManager objCurrencyManager = new CurrencyManager(objSpineUserIdentity);
                objAppSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                List<AppSetUp> lstAppSetUp = objAppSetUpDB.GetList("Process", false);
                List<ColumnSetup> lstColumnSetup = null;
                List<SalaryColumn> lstSalaryColumn = null;

                // The list is filtered by emp_code, and Find takes the first entry whose employee
                // matches. The result is null when nothing matches, and the ?. also yields null
                // when the list itself is null.
                SalaryStructure objSalaryStructure = objSalaryPayDB.GetList(null, emp_code, 0, 0, 0)?.Find(a => a.objEmployee.emp_code == emp_code);

                // gradeId stays 0 when no process row is found, and that 0 is then passed to the
                // grade and column lookups below.
                SalaryProcessEmployeeListView objSalProcessEmpLVList = objSalaryProcessDB.SalaryProcessEmployee(emp_code);
                if (objSalProcessEmpLVList != null)
                {
                    gradeId = objSalProcessEmpLVList.gradeId;
                }

                // With no stored structure, a fresh one is built from the grade basic, the
                // caller's month_daily and the grade. Otherwise the stored month_daily wins and is
                // handed back through the ref parameter.
                if (objSalaryStructure == null)
                {
                    objSalaryStructure = new SalaryStructure();
                    objSalaryStructure.basic = objSalProcessEmpLVList.gr_basic;
                    objSalaryStructure.month_daily = month_daily;
                    objSalaryStructure.objGrade = objGradeManager.GetItem( gradeId);
                }
                else
                {
                    month_daily = objSalaryStructure.month_daily;
                }
                if (bFillCall)
                {
                    CurrencyId = objSalaryStructure.CurrencyId;
                }
                else
                {
                    objSalaryStructure.CurrencyId = CurrencyId;
                }
                // Comparing a null double? with 0 is false, so a null basic takes the else branch.
                // For example, basic = 5000 sets both basic and new_basic to 5000, while basic =
                // -1 or null returns the stored basic to the caller.
                if (basic >= 0)
                {
                    objSalaryStructure.basic = (double)basic;
                    objSalaryStructure.new_basic = (double)basic;
                }
                else
                {
                    basic = objSalaryStructure.basic;
                }

                lstColumnSetup = objColumnSetupManager.GetList(false);
                lstSalaryColumn = objSalaryColumnManager.GetList( gradeId);
                // The layout is loaded before the fill, because salarySpreadFill writes into the
                // rows and columns prepared here.
                salarySpreadLoad(FpSpread1);
                // A missing column master only records ErrorMsg. The fill still runs with a null
                // column list, and its result is returned.
                if (lstSalaryColumn == null)
                {
                    ErrorMsg = SylaTec.Properties.Resources.Column_MastMissing + " for " + objSalProcessEmpLVList.emp_name + ".";
                }
                bool rtnVal = salarySpreadFill(FpSpread1, lstSalaryColumn, objSalProcessEmpLVList, objSalaryStructure, lstColumnSetup, lstAppSetUp, null, false, false, true);
                // In approval mode, an existing proposed row for this employee sets
                // IsApprovalPending and locks every column from 0 to Columns.Count - 1, which
                // makes the whole sheet read-only.
                if (objSalaryPayType == SalaryStructure.SalaryPayType.ForApproval)
                {
                    StandardFilters standardFilters = new StandardFilters();
                    standardFilters.EmployeeID = Convert.ToString(emp_code);
                    DataTable dt = objSalaryStructureDB.GetProposedEmployeeList(standardFilters);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        //Lock the columns
                        IsApprovalPending = true;
                        int colCount = FpSpread1.Columns.Count;
                        for (int i = 0; i < colCount; i++)
                        {
                            SpreadFunctions.LockColumn(FpSpread1, i);
                        }
                    }
                }
                return rtnVal;
            }
            catch (Exception ex)
            {
                // The error path logs the exception, writes an error user log naming the employee
                // code, and sets ErrorMsg before returning false.
                Type MethodBase = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(SylaTec.Properties.Resources.SalaryStructureLoadFail, ex, MethodBase, ExceptionHandler.ExceptionType.Custom);
                UserLog objUserLog = new UserLog();
                objUserLog.ModuleId = "Salary Structure";
                objUserLog.ActionId = (byte)Enums.UserLogActions.Error;
                objUserLog.Remarks = objUserLog.ModuleId + " : " + SylaTec.Properties.Resources.SalaryStructureLoadFail + " for emp_code : " + emp_code + ".";
                this.AddLog(objUserLog);
                ErrorMsg = SylaTec.Properties.Resources.SalaryStructureLoadFail;
                return false;
            }
        }
        /// <summary>
        /// Fills the caller's structure through an in-memory FpSpread and returns that same
        /// instance. On an exception it returns null and sets ErrorMsg to the exception message.
        /// </summary>
        public DraroTro.BO.Salary.SalaryStructure GetSalaryStructure(DraroTro.BO.Salary.SalaryStructure objSalaryStructure)
        {
            try
            {
                int gradeId = 0;
                DaldeNix.DAL.SalaryProcessDB objSalaryProcessDB = null;

                SalaryColumnManager objSalaryColumnManager = null;
                SpinePayCommon.BLL.ColumnSetupManager objColumnSetupManager = null;
                GradeManager objGradeManager = null;
                CurrencyManager objCurrencyManager = null;
                // genrateSalaryStructforHRMS selects which set of data access objects is built:
                // constructors taking provider and dbType, or constructors taking the company code
                // and user identity. All later calls use whichever set was built here.
                if (genrateSalaryStructforHRMS)
                {
                    objSalaryProcessDB = new DaldeNix.DAL.SalaryProcessDB(provider, dbType);
                    objSalaryPayDB = new DaldeNix.DAL.SalaryStructureDB(provider, objSalaryPayType, objSpineUserIdentity, dbType);
                    objAppSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(provider, dbType);
                    objSalaryColumnManager = new SalaryColumnManager(provider, objSpineUserIdentity, dbType);
                    objColumnSetupManager = new SpinePayCommon.BLL.ColumnSetupManager(provider, objSpineUserIdentity, dbType);
                    objGradeManager = new GradeManager(provider, objSpineUserIdentity, dbType);
                    objCurrencyManager = new CurrencyManager(provider, objSpineUserIdentity, dbType);
                }
                else
                {
                    objSalaryProcessDB = new DaldeNix.DAL.SalaryProcessDB(mCompanyCode);
                    objSalaryPayDB = new DaldeNix.DAL.SalaryStructureDB(objSalaryPayType, objSpineUserIdentity);
                    objAppSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                    objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                    objColumnSetupManager = new SpinePayCommon.BLL.ColumnSetupManager(objSpineUserIdentity);
                    objGradeManager = new GradeManager(objSpineUserIdentity);
                    objCurrencyManager = new CurrencyManager(objSpineUserIdentity);
                }
                FpSpread objFpSpread = new FpSpread();
                List<AppSetUp> lstAppSetUp = objAppSetUpDB.GetList("Process", false);
                List<ColumnSetup> lstColumnSetup = null;
                List<SalaryColumn> lstSalaryColumn = null;
                // The candidate row is looked up by the structure's employee code. When a row is
                // found, gradeId comes from the passed structure's grade rather than from the row,
                // and the row takes the structure's month_daily. When no row is found, an empty
                // row is used and gradeId stays 0.
                SalaryProcessEmployeeListView objSalProcessEmpLVList = objSalaryPayDB.GetCandidateSalaryStructure(objSalaryStructure.objEmployee.emp_code);

                if (objSalProcessEmpLVList != null)
                {
                    gradeId = objSalaryStructure.objGrade.GradeId;
                    objSalProcessEmpLVList.month_daily = objSalaryStructure.month_daily;
                }
                else
                {
                    objSalProcessEmpLVList = new SalaryProcessEmployeeListView();
                }

                lstColumnSetup = objColumnSetupManager.GetList(false);
                lstSalaryColumn = objSalaryColumnManager.GetList( gradeId);
                salarySpreadLoad(objFpSpread);
                SalaryStructure objSalaryStructure1 = null;
                // The pay values are read back only when the fill reports success; otherwise the
                // structure is returned unchanged.
                bool rtnVal = salarySpreadFill(objFpSpread, lstSalaryColumn, objSalProcessEmpLVList, objSalaryStructure, lstColumnSetup, lstAppSetUp, objSalaryStructure1, false, false, true);
                if (rtnVal == true)
                {
                    // Spread row j maps to properties numbered j+1. The PayHead column goes to
                    // a(j+1), PayHead+2 goes to d(j+1), and PayHead+4 goes to v(j+1), so row 0
                    // fills a1, d1 and v1. The ?. skips any row that has no matching property, so
                    // rows beyond the declared properties are ignored.
                    for (int j = 0; j < objFpSpread.Rows.Count; j++)
                    {
                        objSalaryStructure.GetType().GetProperty("a"+(j+1).ToString())?.SetValue(objSalaryStructure, SpreadFunctions.GetCellValue<double>(objFpSpread, j, (int)GetSheetPaySplitArrangeIndex.PayHead));
                        objSalaryStructure.GetType().GetProperty("d"+(j+1).ToString())?.SetValue(objSalaryStructure, SpreadFunctions.GetCellValue<double>(objFpSpread, j, (int)GetSheetPaySplitArrangeIndex.PayHead+2));
                        objSalaryStructure.GetType().GetProperty("v"+(j+1).ToString())?.SetValue(objSalaryStructure, SpreadFunctions.GetCellValue<double>(objFpSpread, j, (int)GetSheetPaySplitArrangeIndex.PayHead+4));
                    }
                }
                return objSalaryStructure;
            }
            catch (Exception ex)
            {
                Type MethodBase = System.Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(SylaTec.Properties.Resources.SalaryStructureLoadFail, ex, MethodBase, ExceptionHandler.ExceptionType.Custom);
                ErrorMsg = ex.Message;
                return null;
            }
        }
    }
}
