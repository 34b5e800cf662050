/*
 * Handles the days-entry locking stage of a salary batch: it generates salary data for a batch's
 * employees, lists the attendance-day columns of the pay-days grid, saves grid rows and locks the
 * batch, and unlocks or revokes that lock. Before locking, the lock methods check that no loan
 * transaction for the month and batch is unlocked and that days entry is not already Completed.
 * They then run the loan calculation for each grid row of the month and mark the batch with
 * RedProc "1" through LockSalaryBatch. After that they write a user log and set the batch stage
 * records so that DaysPPP and DaysEntry are Completed and CalculatePay is InProgress.
 * UnLockForProcessing reverses this by writing RedProc "0" and moving the stages back. The methods
 * share instance fields for data-access objects, and they report failure by returning false, often
 * with a message in the ErrorMsg field.
 */
using System;
using DaldeNix.DAL;
using DraroTro.BO;
using System.Collections.Generic;
using DraroTro.BO.Salary;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using SpineDBHelper;
using SylaTec;
using FarPoint.Mvc.Spread;
using System.Data;
using System.Linq;
using DraroTro.BO.Loan;
using DraroTro.DAL.Loan;
using DraroTro.BLL.Loan;

namespace DaldeNix.BLL
{
    /// <summary>
    /// This class  responsible for carry out business logic for SalaryProcess
    /// </summary>
    public partial class SalaryProcessManager
    {
        /// <summary>
        /// this function defines for generate salary data 
        /// </summary> 
        public bool GenerateSalaryData(int mnth_year, SpinePayFilters.EmpSettleType SettledEmp, StandardFilters objStandardFilters, string GU_BatchId, int batchId, string sErrorLogFilePath, string sErrorLogFileName)
        {
            // Salary data is generated only for a batch. The batch's employee codes become the
            // filter, the DB layer does the work, and any error text from the DB layer is written
            // to the given log file.
            try
            {
                // The combined month-year value is split by CommonFunctions helpers. The month is
                // narrowed to a byte for the DB call, so a value outside 0 to 255 throws an
                // OverflowException in Convert.ToByte and ends in the catch.
                byte mnth = Convert.ToByte(CommonFunctions.GetMnthFromMnthYear(mnth_year));
                int yr = CommonFunctions.GetYearFromMnthYear(mnth_year);

                // lstBatchTrans stays null unless batchId is above zero. A null list makes the
                // method return false below without calling the database.
                List<BatchTrans> lstBatchTrans = null;
                if (batchId > 0)
                {
                    // The caller's filters are replaced by a new StandardFilters whose EmployeeID
                    // is set from the batch. The passed-in filters therefore never reach the DB
                    // call below.
                    objStandardFilters = new StandardFilters();
                    BatchMastDB objBatchMastDB = new BatchMastDB(this.mCompanyCode, this.objSpineUserIdentity);
                    lstBatchTrans = objBatchMastDB.GetBatchTransList(batchId);
                    // Each batch transaction contributes its employee's emp_code, and the helper
                    // joins them into one string. A null list from GetBatchTransList would throw
                    // here and end in the catch.
                    objStandardFilters.EmployeeID = SylaTec.CsharpHelper.ConvertToCommaSeperatedString(lstBatchTrans.Select(a => a.objEmployee.emp_code).ToList());
                }

                if (lstBatchTrans != null)
                {
                    // The DB object is built with the batch filters and kept in the shared
                    // objSalaryProcessDB field, which IsNegativeSalaryInPaySlip later reads.
                    objSalaryProcessDB = new SalaryProcessDB(this.mCompanyCode, this.objSpineUserIdentity, objStandardFilters);
                    // ErrorMsg is passed by ref so the DB layer can fill it. On a false result
                    // that message is written to the named log file, and the caller gets false
                    // without an exception.
                    if (objSalaryProcessDB.GenerateSalaryData(mnth,
                        yr,
                        SettledEmp,
                        GU_BatchId,
                        batchId,
                        ref ErrorMsg))
                    {
                        return true;
                    }
                    else
                    {
                        ExceptionHandler.LogErrorInFile(sErrorLogFilePath, sErrorLogFileName, ErrorMsg);
                        return false;
                    }
                }
                else
                {
                    // This branch is reached when batchId is zero or negative. Nothing is logged
                    // and ErrorMsg is left unchanged.
                    return false;
                }

            }
            catch (Exception ex)
            {
                // Unexpected errors are logged with the type found from MYNAMESPACE and returned
                // as false, so the return value alone cannot tell an exception from a failure
                // reported by the DB layer.
                Type currType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot generate salary data.", ex, currType, ExceptionHandler.ExceptionType.Local);
                return false;
            }
        }

        /// <summary>
        /// this function defines for get At pay days columns list 
        /// </summary> 
        public List<SalaryColumn> GetAtPayDaysColumns()
        {
            // Builds a fixed list of 50 columns. Only the captions for emp_t_code and emp_name
            // come from the empinfo page-field settings; every other caption is fixed text.
            PageFieldManager objPageFieldManager = new PageFieldManager(objSpineUserIdentity);
            List<PageField> lstEmpT = objPageFieldManager.GetList(new List<string> { "empinfo" }, new List<string> { "emp_t_code", "emp_name" }, false, false);
            // FirstOrDefault returns null when a field is missing, and reading FieldCaption then
            // throws. This method has no catch, so that exception reaches the caller.
            string Emp_t_code = lstEmpT.Where(a => a.FieldName == "emp_t_code").FirstOrDefault().FieldCaption;
            string emp_name = lstEmpT.Where(a => a.FieldName == "emp_name").FirstOrDefault().FieldCaption;
            List<SalaryColumn> lstSalaryColumn = new List<SalaryColumn>();
            // Entries are appended in a fixed order, and the list is returned in that order. The
            // first four entries use their own codes as col_name.
            lstSalaryColumn.Add(new SalaryColumn { col_code = "empinfo.emp_code", col_name = "emp_code" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "empinfo.GradeId", col_name = "GradeId" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "mnth_year", col_name = "mnth_year" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "RedProc", col_name = "RedProc" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "empinfo.emp_t_code", col_name = Emp_t_code });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "emp_name", col_name = emp_name });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "month_daily", col_name = "Monthly/Daily" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "day_paid", col_name = "Days Paid" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "day_present", col_name = "Days Present" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "sk_leave", col_name = "SL" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "priv_leave", col_name = "PL" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "cas_leave", col_name = "CL" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "compen_leave_enjoy", col_name = "(-) CO" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "compen_leave_accrued", col_name = "(+) CO" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "OthLeave", col_name = "Oth. Leave" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "wkly_off", col_name = "Weekly Off" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "paid_holiday", col_name = "Paid Holiday" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "leave_wo_pay", col_name = "LWP" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "day_absent", col_name = "Absent" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "PLEnch", col_name = "PLench" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "CLEnch", col_name = "CLench" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "skench", col_name = "SL Ench" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "OTEnch", col_name = "OL Ench" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "COEnch", col_name = "CO Ench" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "ot_hours", col_name = "OT" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "not_hours", col_name = "Late OT" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "shift_1", col_name = "Shift 1" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "shift_2", col_name = "Shift 2" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "shift_3", col_name = "Shift 3" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "sk_increm", col_name = "SL Increm" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "cas_increm", col_name = "CL Increm" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "priv_increm", col_name = "PL Increm" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "compen_increm", col_name = "CO Increm" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "OthIncrement", col_name = "Oth. Increm" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "hr_rate", col_name = "Not Working Days" });
            // Each of L1 to L5 adds three entries in the same pattern: the base code, then the
            // _increm code, then the _ench code.
            lstSalaryColumn.Add(new SalaryColumn { col_code = "L1", col_name = "L1" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "L1_increm", col_name = "L1 Increm" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "L1_ench", col_name = "L1 Ench" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "L2", col_name = "L2" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "L2_increm", col_name = "L2 Increm" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "L2_ench", col_name = "L2 Ench" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "L3", col_name = "L3" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "L3_increm", col_name = "L3 Increm" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "L3_ench", col_name = "L3 Ench" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "L4", col_name = "L4" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "L4_increm", col_name = "L4 Increm" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "L4_ench", col_name = "L4 Ench" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "L5", col_name = "L5" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "L5_increm", col_name = "L5 Increm" });
            lstSalaryColumn.Add(new SalaryColumn { col_code = "L5_ench", col_name = "L5 Ench" });
            return lstSalaryColumn;
        }

        /// <summary>
        /// This function defines for save days and lock for processing 
        /// </summary> 
        public bool SaveAndLockProccessing(FpSpread FpSpread1, Int32 mnth_year, int batchId)
        {
            // ret changes only through LockSalaryBatch or the catch. Every other failure returns
            // false directly after setting ErrorMsg.
            bool ret = true;
            int saveResult = 0;
            try
            {
                List<UserLog> objUserLogList = new List<UserLog>();
                objSalaryAtPayDB = new SalaryAtPayDB(mCompanyCode);
                objSalaryPayDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.CalculationStructure, this.objSpineUserIdentity);
                LoanProcessDB objLoanProcessDB = new LoanProcessDB(mCompanyCode, this.objSpineUserIdentity);
                EmpRequestDB objEmpRequestDB = new EmpRequestDB(this.mCompanyCode);
                objBatchMastManager = new BatchMastManager(objSpineUserIdentity);
                // Loan transactions for this month and batch are fetched once and reused for every
                // employee row in CalculateLoanAmountAndInterest. The month's EmpRequest rows
                // fetched with the "N" argument are reused in the same way.
                List<LoanTransaction> lstLoanTransaction = objLoanProcessDB.GetLoanBasketList(null, mnth_year, -1, batchId, "");
                List<EmpRequest> lstEmpRequest = objEmpRequestDB.GetList(mnth_year, "N");
                objUserLogManager = new UserLogManager(objSpineUserIdentity);
                // The filter covers a single month, because from and to are both mnth_year. The
                // structure table it returns is passed to SaveUserLog for each saved row.
                FilterAndFields objFilterAndFields = new FilterAndFields();
                objFilterAndFields.ReportFilters.fromMnth_year = mnth_year;
                objFilterAndFields.ReportFilters.toMnth_year = mnth_year;
                // Columns 0 to 7 are left out here, the same as in the value loop below, which
                // also starts at column 8. emp_code is added after the loop.
                for (int i = 8; i < FpSpread1.ActiveSheetView.ColumnCount; i++)
                {
                    objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = SpreadFunctions.GetColumnHeaderTag(FpSpread1, i) });
                }
                objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = "emp_code" });
                DataTable dtSalStructInfo = objSalaryPayDB.GetList(objFilterAndFields);
                BatchMast BatchMast = objBatchMastManager.GetItem(batchId, (byte)0);
                // A null loan list skips this check. Otherwise a single transaction with Locked
                // equal to 0 blocks the whole lock before any row is saved.
                if (lstLoanTransaction != null)
                {
                    if (lstLoanTransaction.Exists(a => a.Locked == 0))
                    {
                        ErrorMsg = "Please lock the Loan Process before locking Days.";
                        return false;
                    }
                }
                // The batch must not already have a Completed DaysEntry stage record. That record
                // is written further down by this method and by LockForProcessing, so a second
                // lock is refused.
                if (BatchMast != null)
                {
                    if (BatchMast.lstSalaryProgress.Exists(x => x.ProcessStage == SpineConstants.SalaryProcessStage.DaysEntry && x.ProcessStatus == SpineConstants.ProcessStatus.Completed))
                    {
                        ErrorMsg = "Salary Days entry is already locked.";
                        return false;
                    }
                }
                bool loanCalcalated = true;
                // Rows are processed in grid order, and a row whose month cell differs from
                // mnth_year is skipped, including its loan calculation. The first failing row
                // stops the loop while the batch is still unlocked, and rows saved before it are
                // not undone here.
                for (int i = 0; i < FpSpread1.ActiveSheetView.RowCount; i++)
                {
                    saveResult = 0;
                    if (SpreadFunctions.GetCellValue<int>(FpSpread1, i, D_MNTH_YEAR) == mnth_year)
                    {
                        int emp_id = SpreadFunctions.GetCellValue<int>(FpSpread1, i, D_EMP_CODE);
                        var emp_name = SpreadFunctions.GetCellValue<string>(FpSpread1, i, D_EMP_NAME);

                        var emp_Raw_code = SpreadFunctions.GetCellValue<string>(FpSpread1, i, D_EMP_T_CODE);
                        // One dictionary per row maps each tagged column's header tag to its cell
                        // value read as a double. For example, tags day_paid and day_present
                        // holding 26 and 24 give day_paid 26.0 and day_present 24.0. Untagged
                        // columns are left out.
                        Dictionary<string, object> columnWithValues = new Dictionary<string, object>();
                        for (int j = 8; j < FpSpread1.ActiveSheetView.ColumnCount; j++)
                        {
                            if (j > 7)
                            {
                                if (FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, j].Tag != null)
                                {
                                    // Dictionary.Add throws on a duplicate key, so two columns
                                    // with the same header tag end in the catch block and the
                                    // method returns false.
                                    columnWithValues.Add(SpreadFunctions.GetColumnHeaderTag(FpSpread1, j), SpreadFunctions.GetCellValue<double>(FpSpread1, i, j));
                                }
                            }
                            if (j == 7)
                            {
                                if (FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, j].Tag != null)
                                {
                                    columnWithValues.Add(SpreadFunctions.GetColumnHeaderTag(FpSpread1, j), SpreadFunctions.GetCellValue<string>(FpSpread1, i, j));
                                }
                            }
                        }
                        // A row with no tagged columns saves nothing but still gets its loan
                        // calculation below. Save is called with the row's month and employee and
                        // a batch id of 0. A negative result counts as failure.
                        if (columnWithValues.Count > 0)
                        {
                            saveResult = objSalaryAtPayDB.Save(columnWithValues, mnth_year, emp_id, 0);
                            if (saveResult < 0)
                            {
                                ErrorMsg = "Failed to Save Salary Days Record For Employee: " + emp_name + " - " + emp_Raw_code + " ";
                                return false;
                            }
                            else
                            {
                                //  Save UserLog For Save(day Entry) 
                                SaveUserLog(columnWithValues, dtSalStructInfo, emp_id, objFilterAndFields, mnth_year, emp_name, false, false, false, true, false, BatchMast.BatchCode, false, emp_Raw_code);
                            }
                        }
                        if (loanCalcalated == true)
                        {
                            // Loans and interest are worked out for each employee after that
                            // employee's days are saved. A negative result stops the method and
                            // puts the employee's name and code in ErrorMsg.
                            saveResult = CalculateLoanAmountAndInterest(lstLoanTransaction, lstEmpRequest, emp_id, mnth_year);
                            if (saveResult < 0)
                            {
                                ErrorMsg = "Failed to Calcuate Loan For Employee  :" + emp_name + " - " + emp_Raw_code + " ";
                                return false;
                            }
                        }
                    }
                }

                // The lock is written only after every matching row has been saved and had its
                // loan calculated, because each failure above returns before this point.
                ret = LockSalaryBatch(batchId);
                if (ret)
                {
                    saveResult = 0;
                    // A batch-level log entry follows the per-row entries. It carries no row data
                    // and employee id 0.
                    SaveUserLog(null, null, 0, null, mnth_year, "", false, false, false, true, false, BatchMast.BatchCode, false, "");
                    // save progress
                    BatchMastDB objBatchMastDB = new BatchMastDB(this.mCompanyCode, this.objSpineUserIdentity);
                    // DaysPPP and DaysEntry are marked Completed with a timestamp. CalculatePay is
                    // set to InProgress and given no timestamp.
                    List<SalaryProgress> lstSalaryProgress = new List<SalaryProgress>();
                    lstSalaryProgress.Add(new SalaryProgress()
                    {
                        BatchId = batchId,
                        ProcessStage = SpineConstants.SalaryProcessStage.DaysPPP,
                        ProcessStatus = SpineConstants.ProcessStatus.Completed,
                        LastModified = DateTime.Now
                    });
                    lstSalaryProgress.Add(new SalaryProgress()
                    {
                        BatchId = batchId,
                        ProcessStage = SpineConstants.SalaryProcessStage.DaysEntry,
                        ProcessStatus = SpineConstants.ProcessStatus.Completed,
                        LastModified = DateTime.Now
                    });
                    lstSalaryProgress.Add(new SalaryProgress()
                    {
                        BatchId = batchId,
                        ProcessStage = SpineConstants.SalaryProcessStage.CalculatePay,
                        ProcessStatus = SpineConstants.ProcessStatus.InProgress
                    });
                    saveResult = objBatchMastDB.UpdateSalaryProgress(lstSalaryProgress);
                    // When this update fails, RedProc "1" has already been written, so the caller
                    // gets false even though the lock is stored.
                    if (saveResult< 0)
                    {
                        ErrorMsg = "Failed to update salary progress.";
                        return false;
                    }
                }
                else
                {
                    // LockSalaryBatch reports failure only through its return value, so the
                    // message for that case is set here.
                    ErrorMsg = "Failed to Lock salary data.";
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the method returns false.
                Type currType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot lock record for processing.", ex, currType, ExceptionHandler.ExceptionType.Local);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// This function defines for lock for processing 
        /// </summary> 
        public bool LockForProcessing(FpSpread FpSpread1, Int32 mnth_year, int batchId)
        {
            // Uses the same guards and stage updates as SaveAndLockProccessing, but no grid values
            // are saved. Only the loan calculation runs for each row of the month before the batch
            // is locked.
            bool ret = true;
            int saveResult = 0;
            try
            {
                LoanProcessDB objLoanProcessDB = new LoanProcessDB(mCompanyCode, this.objSpineUserIdentity);
                EmpRequestDB objEmpRequestDB = new EmpRequestDB(this.mCompanyCode);
                objSalaryAtPayDB = new SalaryAtPayDB(mCompanyCode);
                objBatchMastManager = new BatchMastManager(objSpineUserIdentity);
                objUserLogManager = new UserLogManager(objSpineUserIdentity);
                objSalaryPayDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.CalculationStructure, this.objSpineUserIdentity);
                List<LoanTransaction> lstLoanTransaction = objLoanProcessDB.GetLoanBasketList(null, mnth_year, -1, batchId, "");
                List<EmpRequest> lstEmpRequest = objEmpRequestDB.GetList(mnth_year, "N");
                BatchMast BatchMast = objBatchMastManager.GetItem(batchId, (byte)0);
                if (lstLoanTransaction != null)
                {
                    if (lstLoanTransaction.Exists(a => a.Locked == 0))
                    {
                        ErrorMsg = "Please lock the Loan Process before locking Days.";
                        return false;
                    }
                }
                if (BatchMast != null)
                {
                    if (BatchMast.lstSalaryProgress.Exists(x => x.ProcessStage == SpineConstants.SalaryProcessStage.DaysEntry && x.ProcessStatus == SpineConstants.ProcessStatus.Completed))
                    {
                        ErrorMsg = "Salary Days entry is already locked.";
                        return false;
                    }
                }
                // Cells are read before the month test, but only rows whose month equals mnth_year
                // get a loan calculation. The first negative result stops the loop before any lock
                // is written.
                for (int i = 0; i < FpSpread1.ActiveSheetView.RowCount; i++)
                {
                    int emp_id = SpreadFunctions.GetCellValue<int>(FpSpread1, i, D_EMP_CODE);
                    var emp_Raw_code = SpreadFunctions.GetCellValue<string>(FpSpread1, i, D_EMP_T_CODE);
                    var emp_name = SpreadFunctions.GetCellValue<string>(FpSpread1, i, D_EMP_NAME);
                    if (SpreadFunctions.GetCellValue<int>(FpSpread1, i, D_MNTH_YEAR) == mnth_year)
                    {
                        if (CalculateLoanAmountAndInterest(lstLoanTransaction, lstEmpRequest, emp_id, mnth_year) < 0)
                        {
                            ErrorMsg = "Failed to Calcuate Loan For Employee  :" + emp_name + " - " + emp_Raw_code + " ";
                            return false;
                        }
                    }
                }
                // There is no else branch for a failed lock, so that failure returns false without
                // setting ErrorMsg.
                ret = LockSalaryBatch(batchId);
                if (ret)
                {
                    saveResult = 0;
                    // The boolean flags differ from the call in SaveAndLockProccessing: here the
                    // first flag is true, where that call sets the fourth.
                    SaveUserLog(null, null, 0, null, mnth_year, "", true, false, false, false, false, BatchMast.BatchCode, false, "");
                    // save progress
                    BatchMastDB objBatchMastDB = new BatchMastDB(this.mCompanyCode, this.objSpineUserIdentity);
                    List<SalaryProgress> lstSalaryProgress = new List<SalaryProgress>();
                    lstSalaryProgress.Add(new SalaryProgress()
                    {
                        BatchId = batchId,
                        ProcessStage = SpineConstants.SalaryProcessStage.DaysPPP,
                        ProcessStatus = SpineConstants.ProcessStatus.Completed,
                        LastModified = DateTime.Now
                    });
                    lstSalaryProgress.Add(new SalaryProgress()
                    {
                        BatchId = batchId,
                        ProcessStage = SpineConstants.SalaryProcessStage.DaysEntry,
                        ProcessStatus = SpineConstants.ProcessStatus.Completed,
                        LastModified = DateTime.Now
                    });
                    // These are the same three stage records as in the save-and-lock path.
                    // CalculatePay again gets no LastModified value.
                    lstSalaryProgress.Add(new SalaryProgress()
                    {
                        BatchId = batchId,
                        ProcessStage = SpineConstants.SalaryProcessStage.CalculatePay,
                        ProcessStatus = SpineConstants.ProcessStatus.InProgress

                    });
                    saveResult = objBatchMastDB.UpdateSalaryProgress(lstSalaryProgress);
                    if (saveResult< 0)
                    {
                        ErrorMsg = "Failed to update salary progress.";
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the method returns false.
                Type currType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot lock month for processing.", ex, currType, ExceptionHandler.ExceptionType.Local);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// This function defines for lock for salary batch
        /// </summary> 
        private bool LockSalaryBatch(int batchId)
        {
            // Depends on objSalaryAtPayDB having been created by the caller, and both lock methods
            // create it first. RedProc "1" is saved with month 0, employee 0 and the batch id,
            // whereas the per-row saves pass batch 0 with a month and an employee.
            try
            {
                bool result = true;
                int saveResult = objSalaryAtPayDB.Save(new Dictionary<string, object> { { "RedProc", "1" } }, 0, 0, batchId);
                if (saveResult < 0)
                {
                    result = false;
                }
                return result;
            }
            catch (Exception ex)
            {
                Type currType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Failed to locked Salary data.", ex, currType, ExceptionHandler.ExceptionType.Local);
                return false;
            }
        }

        /// <summary>
        /// This function defines for unlock for processing 
        /// </summary>
        public bool UnLockForProcessing(FpSpread FpSpread1, Int32 mnth_year, int batchId, bool isRevoke = false)
        {
            // The two modes differ in the stage that blocks them and in the log flag. A normal
            // unlock is refused once CalculatePay is Completed, and a revoke is refused once
            // Revoke is Completed. A refusal returns false without setting ErrorMsg or changing
            // any stage record.
            bool ret = true;
            try
            {
                objSalaryAtPayDB = new SalaryAtPayDB(mCompanyCode);
                objSalaryPayDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.CalculationStructure, this.objSpineUserIdentity);
                objUserLogManager = new UserLogManager(objSpineUserIdentity);
                objBatchMastManager = new BatchMastManager(objSpineUserIdentity);
                // BatchMast is read without a null check, so a missing batch throws and goes to
                // the catch block, which returns false.
                BatchMast BatchMast = objBatchMastManager.GetItem(batchId, (byte)0);
                if (isRevoke)
                {
                    objBatchMastManager = new BatchMastManager(objSpineUserIdentity);
                    if ((BatchMast.lstSalaryProgress.Any(x => x.ProcessStage == SpineConstants.SalaryProcessStage.Revoke && x.ProcessStatus == SpineConstants.ProcessStatus.Completed)))
                    {
                        ret = false;
                    }
                    else
                    {
                        // Unlocking writes RedProc "0" and sets Processed to "N" for the month and
                        // batch, the opposite of the "1" written by LockSalaryBatch.
                        int saveResult = objSalaryAtPayDB.Save(new Dictionary<string, object> { { "RedProc", "0" }, { "Processed", "N" } }, mnth_year, 0, batchId);
                        if (saveResult < 0)
                        {
                            ret = false;
                        }
                        else
                        {
                            SaveUserLog(null, null, 0, null, mnth_year, "", false, false, true, false, false, BatchMast.BatchCode, false, "");
                        }
                    }
                }
                else
                {

                    if (BatchMast.lstSalaryProgress.Any(x => x.ProcessStage == SpineConstants.SalaryProcessStage.CalculatePay && x.ProcessStatus == SpineConstants.ProcessStatus.Completed))
                    {
                        ret = false;
                    }
                    else
                    {
                        int saveResult = objSalaryAtPayDB.Save(new Dictionary<string, object> { { "RedProc", "0" }, { "Processed", "N" } }, mnth_year, 0, batchId);
                        if (saveResult < 0)
                        {
                            ret = false;
                        }
                        else
                        {
                            SaveUserLog(null, null, 0, null, mnth_year, "", false, true, false, false, false, BatchMast.BatchCode, false, "");
                            ret = true;
                        }
                    }
                }
                // Stages are moved back only after a successful unlock. DaysPPP and DaysEntry
                // return to InProgress, so the already-locked check in the lock methods passes
                // again, and CalculatePay returns to Pending. A revoke also sets Revoke to
                // Pending.
                if (ret)
                {
                    // save progress
                    BatchMastDB objBatchMastDB = new BatchMastDB(this.mCompanyCode, this.objSpineUserIdentity);
                    List<SalaryProgress> lstSalaryProgress = new List<SalaryProgress>();
                    lstSalaryProgress.Add(new SalaryProgress()
                    {
                        BatchId = batchId,
                        ProcessStage = SpineConstants.SalaryProcessStage.DaysPPP,
                        ProcessStatus = SpineConstants.ProcessStatus.InProgress,
                        LastModified = DateTime.Now
                    });
                    lstSalaryProgress.Add(new SalaryProgress()
                    {
                        BatchId = batchId,
                        ProcessStage = SpineConstants.SalaryProcessStage.DaysEntry,
                        ProcessStatus = SpineConstants.ProcessStatus.InProgress,
                        LastModified = DateTime.Now
                    });
                    lstSalaryProgress.Add(new SalaryProgress()
                    {
                        BatchId = batchId,
                        ProcessStage = SpineConstants.SalaryProcessStage.CalculatePay,
                        ProcessStatus = SpineConstants.ProcessStatus.Pending
                    });
                    if (isRevoke)
                    {
                        lstSalaryProgress.Add(new SalaryProgress()
                        {
                            BatchId = batchId,
                            ProcessStage = SpineConstants.SalaryProcessStage.Revoke,
                            ProcessStatus = SpineConstants.ProcessStatus.Pending
                        });
                    }
                    // If this update fails, the data is already unlocked while the stage records
                    // still show the earlier state. The method then returns false with a message.
                    int result = objBatchMastDB.UpdateSalaryProgress(lstSalaryProgress);
                    if (result < 0)
                    {
                        ErrorMsg = "Failed to update salary progress while unlocking.";
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Type currType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot lock month for processing.", ex, currType, ExceptionHandler.ExceptionType.Local);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// This function defines for get locked months 
        /// </summary> 
        public List<int> GetLockedMonths()
        {
            try
            {
                // A new SalaryProcessDB built without filters replaces the shared field, which
                // IsNegativeSalaryInPaySlip then uses. On error this returns null, so callers must
                // tell null apart from an empty list.
                objSalaryProcessDB = new SalaryProcessDB(this.mCompanyCode);
                return objSalaryProcessDB.GetLockedMonths();
            }
            catch (Exception ex)
            {
                Type currType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch Locked Months list.", ex, currType, ExceptionHandler.ExceptionType.Local);
                return null;
            }
        }


        public bool IsNegativeSalaryInPaySlip(int batchId)
        {
            try
            {
                // Uses the shared objSalaryProcessDB as left by an earlier GenerateSalaryData or
                // GetLockedMonths call, and does not create it. Any exception is logged and
                // answered with true, so a failure is reported the same way as a negative salary
                // being present.
                return objSalaryProcessDB.IsNegativeSalaryInPaySlip(batchId);
            }
            catch (Exception ex)
            {
                Type currType = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot Fetch IsNegativeSalaryInPaySlip", ex, currType, ExceptionHandler.ExceptionType.Local);
                return true;
            }
        }

        /// <summary>
        /// This function saves the given user log entry for the current user.
        /// </summary> 
        private bool AddLog(UserLog objUserLog)
        {
            // Sets the log's user, entry time and an EntryBy of 1 before saving. A new
            // UserLogManager is used here instead of the shared objUserLogManager field.
            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = System.DateTime.Now;
            objUserLog.EntryBy = 1;

            // save in data base
            UserLogManager objUserLogManager = new UserLogManager(this.objSpineUserIdentity);
            // Save returns a string. Only an empty string counts as success, and any other text
            // makes the method return false.
            if (objUserLogManager.Save(objUserLog) == string.Empty)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


    }
}
