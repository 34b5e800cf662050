/*
 * Loads, edits and saves the at-pay attendance and leave day grid for one month and batch, as one
 * part of a partial class. FillSpreadAtPayDays queries day columns plus a temporary TotalDays
 * column, binds the table to the spread's active sheet and tags each column header with its column
 * code. It then hides and freezes the leading columns, locks rows and leave cells, writes per-row
 * day values and highlights rows whose net pay is negative. SaveAtPayDays reads every row back
 * from column 8 onward, keyed by those header tags, and saves and logs each row.
 * CalculateProportionateLeave works out pro-rata leave increments into a dictionary of day counts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using FarPoint.Web.Spread;
using FarPoint.Web.Spread.Model;
using Microsoft.VisualBasic;
using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.BLL;
using SpinePayCommon.DAL;
using DraroTro.BLL;
using DraroTro.BLL.Leave;
using DraroTro.BO;
using DraroTro.BO.Leave;
using DraroTro.BO.Salary;
using DaldeNix.DAL;

namespace DaldeNix.BLL
{
    public partial class SalaryProcessManager
    {
        /// <summary>
        /// Fills the Spread at pay days.
        /// </summary>
        /// <param name="FpSpread1">The fp spread1.</param>
        /// <param name="objStandardFilters">The object standard filters.</param>
        /// <param name="mnth_year">The MNTH_YEAR.</param>
        /// <param name="batchId">The batch identifier.</param>
        /// <returns>System.Int32.</returns>
        public int FillSpreadAtPayDays(FarPoint.Mvc.Spread.FpSpread FpSpread1, StandardFilters objStandardFilters, int mnth_year, int batchId)
        {
            // Returned to the caller as the number of employee rows loaded; it stays 0 when the
            // query yields nothing or when an exception is thrown before the row count is taken.
            int recCount = 0;
            try
            {
                LeaveUsedManager objLeaveUsedManager = new LeaveUsedManager(objSpineUserIdentity);
                SalaryMonthManager objSalaryMonthManager = new SalaryMonthManager(objSpineUserIdentity);
                SalaryMonth objSalaryMonth = objSalaryMonthManager.GetItem(mnth_year);
                AppSetUp objAppSetUp = new AppSetUp();
                AppSetUpDB objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                List<SalaryColumn> arrSelectedColumns = GetAtPayDaysColumns();
                SalaryColumn objColumn = new SalaryColumn() { col_code = "tot_day", col_name = "TotalDays" };
                arrSelectedColumns.Add(objColumn);

                SalaryStructureManager objSalaryStructureManager = new SalaryStructureManager(SalaryStructure.SalaryPayType.AtPay,objSpineUserIdentity);
                DataTable objDataTable = objSalaryStructureManager.GetAtPaySalaryAndDaysList(objStandardFilters, arrSelectedColumns, mnth_year, batchId, false, false, false);
                // The per-employee day lookup is built from emp_code. A repeated emp_code or a
                // null TotalDays makes this throw, which lands in the catch block with recCount
                // still 0. A null table leaves dctDays null.
                Dictionary<Int32, Int32> dctDays = objDataTable?.AsEnumerable()?.ToDictionary(x => Convert.ToInt32(x["emp_code"]),
                                                                                              c => Convert.ToInt32(c["TotalDays"]));
                // The column is dropped before the table is bound, so the grid's columns line up
                // with arrSelectedColumns after the TotalDays entry is removed.
                objDataTable?.Columns?.Remove("TotalDays");
                arrSelectedColumns.Remove(objColumn);
                DefaultSheetDataModel objDataModel = new DefaultSheetDataModel(objDataTable);
                FpSpread1.ActiveSheetView.DataModel = objDataModel;
                // Seeds the day basis with the salary month's total days. Rows without their own
                // TotalDays entry use this value.
                Int32 defaultDays = (Int32)objSalaryMonth.tot_day;

                // A null table or null row collection counts as zero rows, which takes the "no
                // employee" branch.
                recCount = objDataTable?.Rows?.Count ?? 0;

                if (recCount > 0)
                {
                    // Net paid comes from the gross-pay structure. It is used only to highlight
                    // rows with a negative net pay.
                    SalaryStructureDB objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.GrossPay,objSpineUserIdentity);
                    List<string> arrSelectedColumnsGP = new List<string> { "empinfo.emp_code", "netpaid" };
                    DataTable dtNetPaidTable = objSalaryStructureDB.GetList(objStandardFilters, arrSelectedColumnsGP, mnth_year, batchId);

                    Int32 intColumn = arrSelectedColumns.Count;

                    Int32 intColCtr;
                    // codes for setting column names and headers
                    for (intColCtr = 0; intColCtr < intColumn; intColCtr++)
                    {
                        // Header tags are written one column to the right, so selected column i is
                        // tagged on sheet column i + 1. SaveAtPayDays later uses these tags as
                        // field names.
                        FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, intColCtr + 1].Tag = arrSelectedColumns[intColCtr].col_code;
                        FpSpread1.ActiveSheetView.ColumnHeader.Columns[intColCtr + 1].Font.Size = D_SK_LEAVE;
                        FpSpread1.ActiveSheetView.Columns[intColCtr + 1].Font.Size = D_SK_LEAVE;
                        FpSpread1.ActiveSheetView.Columns[intColCtr + 1].Margin = new Inset(3, 0, 3, 0);
                        // Only counter values above 7 get a two-decimal numeric cell type, on
                        // column intColCtr itself. For example, with 12 selected columns, sheet
                        // columns 8 to 11 are affected.
                        if (intColCtr > 7)
                        {
                            FpSpread1.ActiveSheetView.Columns[intColCtr].CellType = SpreadFunctions.DoubleCellType(2);
                        }
                    }

                    // codes for setting column visible property, width and locked property
                    FpSpread1.ActiveSheetView.Columns[0].Visible = false;
                    // Columns 0 to 4 and 7 are hidden. Columns 5 and 6 stay visible and read-only.
                    // Seven frozen columns keep 0 to 6 in place while the user scrolls the day
                    // columns.
                    FpSpread1.ActiveSheetView.Columns[1].Visible = false;
                    FpSpread1.ActiveSheetView.Columns[2].Visible = false;
                    FpSpread1.ActiveSheetView.Columns[3].Visible = false;
                    FpSpread1.ActiveSheetView.Columns[4].Visible = false;
                    FpSpread1.ActiveSheetView.Columns[7].Visible = false;
                    FpSpread1.ActiveSheetView.Columns[5].Width = D_L5_ENCH;
                    FpSpread1.ActiveSheetView.Columns[5].Locked = true;
                    FpSpread1.ActiveSheetView.Columns[6].Width = 200;
                    FpSpread1.ActiveSheetView.Columns[6].Locked = true;
                    FpSpread1.ActiveSheetView.FrozenColumnCount = 7;
                    // The hidden column 7 gets a monthly/daily combo box cell type.
                    FpSpread1.ActiveSheetView.Columns[7].CellType = SpreadFunctions.Month_DailyComboBoxCellType();

                    // The leave records for the filtered employees in this batch are used below to
                    // lock leave cells whose leave has not started yet.
                    List<LeaveUsed> lstUsers = objLeaveUsedManager.GetList(objStandardFilters, batchId);

                    for (Int32 intRowCtr = 0; intRowCtr < FpSpread1.ActiveSheetView.RowCount; intRowCtr++)
                    {
                        // Rows flagged in the D_REDPROC column are locked as a whole.
                        if (SpreadFunctions.GetCellValue<bool>(FpSpread1, intRowCtr, D_REDPROC))
                    {
                        SpreadFunctions.LockRow(FpSpread1, intRowCtr);
                    }
                        if (lstUsers != null)
                    {
                            // ToList gives an empty list when the employee has no leave records,
                            // so the checks below simply find nothing.
                            var x = lstUsers.Where(a => a.emp_code == SpreadFunctions.GetCellValue<int>(FpSpread1, intRowCtr, D_EMP_CODE))?.ToList();
                            if (x != null)
                            {
                                // Only the first record of each leave type is checked. If its
                                // start_mnth_year is later than the month being processed, that
                                // leave cell is locked. A missing record or a null start value
                                // makes the lifted comparison false, so the cell stays editable.
                                if (x.Where(a => a.LeaveType == "SL")?.FirstOrDefault()?.start_mnth_year > mnth_year)
                            {
                                    SpreadFunctions.LockCell(FpSpread1, intRowCtr, D_SK_LEAVE);
                            }
                                if (x.Where(a => a.LeaveType == "PL")?.FirstOrDefault()?.start_mnth_year > mnth_year)
                                {
                                    SpreadFunctions.LockCell(FpSpread1, intRowCtr, D_PRIV_LEAVE);
                            }
                                if (x.Where(a => a.LeaveType == "CL")?.FirstOrDefault()?.start_mnth_year > mnth_year)
                                {
                                    SpreadFunctions.LockCell(FpSpread1, intRowCtr, D_CAS_LEAVE);
                            }
                                if (x.Where(a => a.LeaveType == "CO")?.FirstOrDefault()?.start_mnth_year > mnth_year)
                                {
                                    SpreadFunctions.LockCell(FpSpread1, intRowCtr, D_COMP_LEAVE_ENJOY);
                            }
                                if (x.Where(a => a.LeaveType == "OL")?.FirstOrDefault()?.start_mnth_year > mnth_year)
                                {
                                    SpreadFunctions.LockCell(FpSpread1, intRowCtr, D_OTHLEAVE);
                            }
                                if (x.Where(a => a.LeaveType == "L1")?.FirstOrDefault()?.start_mnth_year > mnth_year)
                                {
                                    SpreadFunctions.LockCell(FpSpread1, intRowCtr, D_L1);
                                }
                                if (x.Where(a => a.LeaveType == "L2")?.FirstOrDefault()?.start_mnth_year > mnth_year)
                                {
                                    SpreadFunctions.LockCell(FpSpread1, intRowCtr, D_L2);
                                }
                                if (x.Where(a => a.LeaveType == "L3")?.FirstOrDefault()?.start_mnth_year > mnth_year)
                                {
                                    SpreadFunctions.LockCell(FpSpread1, intRowCtr, D_L3);
                                }
                                if (x.Where(a => a.LeaveType == "L4")?.FirstOrDefault()?.start_mnth_year > mnth_year)
                                {
                                    SpreadFunctions.LockCell(FpSpread1, intRowCtr, D_L4);
                                }
                                if (x.Where(a => a.LeaveType == "L5")?.FirstOrDefault()?.start_mnth_year > mnth_year)
                                {
                                    SpreadFunctions.LockCell(FpSpread1, intRowCtr, D_L5);
                                }
                            }
                    }
                        // Takes the employee's TotalDays when the lookup has it; otherwise keeps
                        // the current value of defaultDays. The same value is then written as the
                        // tag on both columns 8 and 9.
                        defaultDays = dctDays != null && dctDays.ContainsKey(SpreadFunctions.GetCellValue<Int32>(FpSpread1, intRowCtr, D_EMP_CODE))
                                         ? dctDays[SpreadFunctions.GetCellValue<Int32>(FpSpread1, intRowCtr, D_EMP_CODE)]
                                         : defaultDays;
                        FpSpread1.ActiveSheetView.Cells[intRowCtr, 9].Tag = defaultDays;
                        FpSpread1.ActiveSheetView.Cells[intRowCtr, 8].Tag = defaultDays;
                        // Days present and days paid are computed from the row by GetDay_Present
                        // and GetDays_Paid after the day-basis tags are stored.
                        FpSpread1.ActiveSheetView.Cells[intRowCtr, 9].Value = GetDay_Present(FpSpread1, intRowCtr);
                        FpSpread1.ActiveSheetView.Cells[intRowCtr, 8].Value = GetDays_Paid(FpSpread1, intRowCtr);
                        if (dtNetPaidTable != null)
                        {
                            // An employee with no netpaid row, or a null or non-numeric netpaid,
                            // becomes an empty or unparsable string, which
                            // Conversion.Val turns into 0, so that row is not highlighted.
                            Double NetPaid = Conversion.Val(string.Concat(dtNetPaidTable.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == SpreadFunctions.GetCellValue<int>(FpSpread1, intRowCtr, D_EMP_CODE)).FirstOrDefault()?["netpaid"]));
                            // Only a strictly negative net pay colours the two visible identity
                            // columns, 5 and 6, light salmon. A zero or missing value leaves them
                            // unchanged.
                            if (NetPaid < 0)
                            {
                                FpSpread1.ActiveSheetView.Cells[intRowCtr, 5].BackColor = System.Drawing.Color.LightSalmon;
                                FpSpread1.ActiveSheetView.Cells[intRowCtr, 6].BackColor = System.Drawing.Color.LightSalmon;
                            }
                        }
                    }
                    // Paging shows 100 rows per page with five page links at the top right. The
                    // command bar and row headers are hidden, and typing into a cell replaces its
                    // contents.
                    FpSpread1.Width = Unit.Percentage(98);
                    FpSpread1.Height = Unit.Pixel(500);
                    FpSpread1.Pager.Mode = FarPoint.Web.Spread.PagerMode.Both;
                    FpSpread1.Pager.Align = HorizontalAlign.Right;
                    FpSpread1.Pager.Font.Bold = true;
                    FpSpread1.Pager.Position = FarPoint.Web.Spread.PagerPosition.Top;
                    FpSpread1.Pager.PageCount = 5;
                    FpSpread1.ActiveSheetView.PageSize = 100;
                    FpSpread1.EditModeReplace = true;
                    FpSpread1.CommandBar.Visible = false;
                    FpSpread1.ActiveSheetView.RowHeader.Visible = false;

                }
                else
                {
                    // With no rows, no grid formatting is applied and the caller gets 0 along with
                    // this message.
                    ErrorMsg = SylaTec.Properties.Resources.NoEmployeeFound;
                }
            }
            catch (Exception ex)
            {
                // The error is logged and stored in ErrorMsg instead of being rethrown. recCount
                // keeps whatever value it had when the failure happened, so it can be non-zero if
                // the failure came after the rows were counted.
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(SylaTec.Properties.Resources.DaysBasketFillError, ex, callingClass, ExceptionHandler.ExceptionType.Type3);
                ErrorMsg = SylaTec.Properties.Resources.DaysBasketFillError;
            }
            return recCount;
        }

        /// <summary>
        /// Reads the day counts from colDictionary; a missing key throws KeyNotFoundException. When
        /// WeeklyOffFlag is 0, the weeklyoff argument is replaced by the dictionary's weeklyoff
        /// value; otherwise weekly offs count as 0. Each leave type whose prop flag equals 1 gets
        /// its increment written back into the dictionary.
        /// </summary>
        private void CalculateProportionateLeave(Dictionary<string, double> colDictionary, LeaveInfo objLeaveInfo, LeaveMaster objLeaveMaster, double weeklyoff, double tot_day, byte WeeklyOffFlag)
        {
            string colField = "";
            colField = "day_present";
            double day_present = colDictionary[colField];
            colField = "day_present";
            day_present = colDictionary[colField];
            colField = "priv_leave";
            double priv_leave = colDictionary[colField];
            colField = "sk_leave";
            double sk_leave = colDictionary[colField];
            colField = "cas_leave";
            double cas_leave = colDictionary[colField];
            colField = "othleave";
            double othleave = colDictionary[colField];
            colField = "compen_leave_enjoy";
            double compen_leave_enjoy = colDictionary[colField];
            if (WeeklyOffFlag == 0)
            {
                colField = "weeklyoff";
                weeklyoff = colDictionary[colField];
            }
            else
            {
                weeklyoff = 0;
            }
            if (objLeaveInfo.prop_pl == 1)
            {
                colField = "pl_increm";
                // Worked example: day_present 20, sk_leave 1, other leaves 0, weeklyoff 4,
                // y_priv_leave 12 and tot_day 30 give (21 - 4) * 12 / (30 - 4) = 7.846, rounded to
                // 7.85. When tot_day equals weeklyoff, the double division yields infinity or NaN
                // before rounding.
                colDictionary[colField] = CommonFunctions.RoundOff((day_present + sk_leave + othleave + cas_leave + priv_leave + compen_leave_enjoy - weeklyoff) * objLeaveMaster.y_priv_leave / (tot_day - weeklyoff), 2);
            }
            if (objLeaveInfo.prop_cl == 1)
            {
                colField = "cas_increm";
                colDictionary[colField] = CommonFunctions.RoundOff((day_present + sk_leave + othleave + cas_leave + priv_leave + compen_leave_enjoy - weeklyoff) * objLeaveMaster.y_cas_leave / (tot_day - weeklyoff), 2);
            }
            if (objLeaveInfo.prop_sl == 1)
            {
                colField = "sk_increm";
                colDictionary[colField] = CommonFunctions.RoundOff((day_present + sk_leave + othleave + cas_leave + priv_leave + compen_leave_enjoy - weeklyoff) * objLeaveMaster.y_sk_leave / (tot_day - weeklyoff), 2);
            }
            if (objLeaveInfo.prop_Oth == 1)
            {
                colField = "OthIncrement";
                colDictionary[colField] = CommonFunctions.RoundOff((day_present + sk_leave + othleave + cas_leave + priv_leave + compen_leave_enjoy - weeklyoff) * objLeaveMaster.y_Oth_leave / (tot_day - weeklyoff), 2);
            }
            if (objLeaveInfo.prop_co == 1)
            {
                colField = "compen_increm";
                // The compensatory increment counts only days present less weekly offs; leave days
                // already taken are not included.
                colDictionary[colField] = CommonFunctions.RoundOff((day_present - weeklyoff) * objLeaveMaster.y_compen_leave / (tot_day - weeklyoff), 2);
            }
        }

        /// <summary>
        /// Saves at pay days.
        /// </summary>
        /// <param name="FpSpread1">The fp spread1.</param>
        /// <param name="mnth_year">The mnth year.</param>
        /// <param name="batchid">The batchid.</param>
        /// <returns><c>true</c> if Successfully inserted, <c>false</c> otherwise.</returns>
        public bool SaveAtPayDays(FarPoint.Mvc.Spread.FpSpread FpSpread1, int mnth_year, int batchid)
        {
            // Starts true. Any row whose save returns 0 or less sets it to false, but the loop
            // goes on saving the remaining rows.
            bool recIns = true;
            try
            {
                objSalaryAtPayDB = new SalaryAtPayDB(mCompanyCode);
                objSalaryPayDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.AtPay, objSpineUserIdentity);
                objUserLogManager = new UserLogManager(objSpineUserIdentity);
                // The filter covers the single month being saved and lists the header-tagged
                // fields from column 8 onward plus emp_code and batchid.
                FilterAndFields objStandardFilters = new FilterAndFields();
                objStandardFilters.ReportFilters.fromMnth_year = mnth_year;
                objStandardFilters.ReportFilters.toMnth_year = mnth_year;

                for (int colCoutner = 8; colCoutner < FpSpread1.ActiveSheetView.ColumnCount; colCoutner++)
                {
                    objStandardFilters.PageFieldList.Add(new PageField { FieldName = SpreadFunctions.GetColumnHeaderTag(FpSpread1, colCoutner) });
                }
                objStandardFilters.PageFieldList.Add(new PageField { FieldName = "emp_code" });
                objStandardFilters.PageFieldList.Add(new PageField { FieldName = "batchid" });
                // Fetched before any row is saved, so dsLog holds the stored values as they were
                // before this save. It is passed to SaveUserLog for each row.
                DataTable dsLog = objSalaryPayDB.GetList(objStandardFilters);
                objBatchMastManager = new BatchMastManager(objSpineUserIdentity);
                // The batch's BatchCode is passed to every user-log call below.
                BatchMast objBatchMast = objBatchMastManager.GetItem(batchid, 0);
                List<UserLog> objUserLogList = new List<UserLog>();
                for (int rowCounter = 0; rowCounter < FpSpread1.Rows.Count; rowCounter++)
                {
                    Dictionary<string, object> colDictionary = new Dictionary<string, object>();
                    for (int colCounter = 8; colCounter < FpSpread1.ActiveSheetView.ColumnCount; colCounter++)
                    {
                        if (colCounter > 7)
                        {
                            if (FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, colCounter].Tag != null)
                            {

                                // Each tagged column's cell is read as a double and keyed by its
                                // header tag. Columns without a tag are skipped. Two columns with
                                // the same tag make Add throw, and the whole save then ends in the
                                // catch block.
                                colDictionary.Add(SpreadFunctions.GetColumnHeaderTag(FpSpread1, colCounter), SpreadFunctions.GetCellValue<double>(FpSpread1, rowCounter, colCounter));
                            }
                        }
                        if (colCounter == 7)
                        {
                            if (FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, colCounter].Tag != null)
                            {

                                colDictionary.Add(SpreadFunctions.GetColumnHeaderTag(FpSpread1, colCounter), SpreadFunctions.GetCellValue<string>(FpSpread1, rowCounter, colCounter));
                            }
                        }
                    }
                    // insert or update
                    if (colDictionary.Count > 0)
                    {
                        // The row's employee code identifies the record. A return value above 0
                        // counts as success and triggers a per-row log entry.
                        int Ret = objSalaryAtPayDB.Save(colDictionary, mnth_year, SpreadFunctions.GetCellValue<int>(FpSpread1, rowCounter, D_EMP_CODE), 0);
                        if (Ret > 0)
                        {
                            SaveUserLog(colDictionary, dsLog, SpreadFunctions.GetCellValue<int>(FpSpread1, rowCounter, D_EMP_CODE), objStandardFilters, mnth_year, SpreadFunctions.GetCellValue<string>(FpSpread1, rowCounter, D_EMP_NAME), false, false, false, true, false, objBatchMast.BatchCode, false, SpreadFunctions.GetCellValue<string>(FpSpread1, rowCounter, D_EMP_T_CODE));
                        }
                        else
                        {
                            recIns = false;
                        }
                    }
                }
                if (recIns)
                {
                    // The closing log entry is written only when every row saved successfully.
                    SaveUserLog(null, null, 0, null, mnth_year, "", false, false, false, false, false, objBatchMast.BatchCode, false, "");// Save UserLog in UserLog DB file
                }
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                // The exception is logged and not rethrown. The call then reports failure.
                ExceptionHandler.ExceptionLog("Cannot Save At Pay Days.", ex, callingClass, ExceptionHandler.ExceptionType.Type3);
                // The caller gets false. Rows saved before the exception are not undone here.
                recIns = false;
            }
            return recIns;
        }
    }
}
