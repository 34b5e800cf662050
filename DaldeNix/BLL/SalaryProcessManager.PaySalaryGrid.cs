/*
 * Loads the employees of one month and batch into a FarPoint spread grid for entering pay-time
 * salary values, and returns how many rows were loaded. It reads the salary columns that apply to
 * the filters, fills the grid from a data table, and tags each header cell with a column code. It
 * then locks headers, cells and rows by loan, fixed-column, attendance-grade and already-paid
 * rules. It also fills in policy premium amounts and sets the paging and layout. Failures are
 * reported through ErrorMsg rather than by throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Microsoft.VisualBasic;
using DaldeNix.DAL;
using SpineDBHelper;
using System.Data;
using System.Drawing;
using System.Web.UI.WebControls;
using FarPoint.Web.Spread;
using FarPoint.Web.Spread.Model;
using DraroTro.BO;
using DraroTro.BLL;
using DraroTro.BLL.EmployeeInfo;
using SpinePayCommon.BLL;
using System.Data.SqlClient;
using System.Data.Sql;
using DraroTro.BO.Salary;
using DraroTro.BO.EmployeeInfo;
using SylaTec;


namespace DaldeNix.BLL
{
  public partial class SalaryProcessManager
  {
      /// <summary>
      /// Returns the number of grid rows, or 0 when no salary columns are found. Because the result
      /// is assigned before the grid is styled, a failure after that point still returns the row
      /// count, with ErrorMsg set from the catch block.
      /// </summary>
      public int FillSpreadAtPaySalary(FarPoint.Mvc.Spread.FpSpread FpSpread1, StandardFilters objStandardFilters, int mnth_year, int batchId, string PayMode, bool DoNotShowProcessedEmp)
      {
          int noOfResult = 0;
          try
          {
              objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);

              SalaryStructureManager objSalaryStructureManager = new SalaryStructureManager(SalaryStructure.SalaryPayType.AtPaySalary, objSpineUserIdentity);
              BatchMastDB objBatchMastDB = new BatchMastDB(mCompanyCode, objSpineUserIdentity);

              bool EnableAdjRound = false;

              if (batchId > 0) {
                  BatchMast objBatchMast = objBatchMastDB.GetItem(batchId,0);
                  if (objBatchMast.lstSalaryProgress.Count > 4) {
                      EnableAdjRound = true;
                  }
              }

              List<object> lstProcessBo1 = new List<object>();
              lstProcessBo1.Add(SalaryColumn.enDontOverride.DontOverride);

              List<SalaryColumn> lstSalaryColumn = objSalaryColumnManager.GetList<object>(CsharpHelper.ConvertToListInt(objStandardFilters.GradeID), lstProcessBo1);

              List<object> lstProcessBo = new List<object>();
              lstProcessBo.Add(SalaryColumn.SalaryColumnType.SalaryColumnType);
              lstProcessBo.Add(SalaryColumn.SalaryColumnType.AtPaySalary);
              PoliciesManager objPoliciesManager = new PoliciesManager(objSpineUserIdentity);
              List<Policies> lstPolicies = objPoliciesManager.GetPremiumAmount(mnth_year, objStandardFilters,batchId);
              List<SalaryColumn> lstSalaryStructure = objSalaryColumnManager.GetColCodesAndNamesForSpread(objStandardFilters, lstProcessBo, batchId,false,"");
              // Both lists come from the same structure list that defines the grid columns. A
              // column counts as a loan column if it is attached as loan principal, interest or
              // total, if its loan_part value is 1000, or if LoanInt is 1.
              List<SalaryColumn> lstLoanColumns = lstSalaryStructure == null ? null : lstSalaryStructure.Where(a => a.loan_part == SalaryColumn.AttachAs.LoanPrinciple || a.loan_part == SalaryColumn.AttachAs.LoanInterest || a.loan_part == SalaryColumn.AttachAs.LoanTotal || ((int)a.loan_part) == 1000 || a.LoanInt == 1).ToList();
              List<SalaryColumn> lstFixedCol = lstSalaryStructure == null ? null : lstSalaryStructure.Where(x => x.f_slab == SalaryColumn.SalaryColumnType.FixedColumn).ToList();

              AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
              // The fixed columns in lstFixedCol are locked only when this setup entry exists and
              // its value is "1".
              SpinePayCommon.BO.AppSetUp objsetup = objAppSetUpManager.GetItem("Process", "DntModReim");

              if (lstSalaryStructure != null)
              {
                  SalaryStructureDB objSalaryStructureDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.AtAtdSalary, objSpineUserIdentity);

                  List<String> lstHeadColCodes = new List<string> { "empinfo.emp_code", "netpaid" };

                  DataTable dtHeadVal = objSalaryStructureDB.GetList(objStandardFilters, lstHeadColCodes, mnth_year, batchId);
                  List<int> LockRows = new List<int>();
                  if (dtHeadVal != null && dtHeadVal.Rows.Count > 0 && !EnableAdjRound)
                  {
                       // A DBNull netpaid plus "" gives an empty string, so only employees with a
                       // net paid value are added to LockRows.
                       LockRows = dtHeadVal.AsEnumerable().Where(x => Convert.ToString(x["netpaid"] + "") != "").Select(x => Convert.ToInt32(x["emp_code"])).ToList();
                  }
                  if (!string.IsNullOrEmpty(PayMode))
                  {
                      // This overwrites any SearchText already on the filters object. Single
                      // quotes are doubled so the mode fits inside a quoted SQL string literal.
                      objStandardFilters.SearchText = " AND empinfo.mode = '" + PayMode.Replace("'", "''") + "'";
                  }
                  
                  DataTable dt = objSalaryStructureManager.GetAtPaySalaryAndDaysList(objStandardFilters, lstSalaryStructure, mnth_year, batchId, DoNotShowProcessedEmp, false, false);

                  DefaultSheetDataModel ds = new DefaultSheetDataModel(dt);
                  FpSpread1.ActiveSheetView.DataModel = ds;

                  noOfResult = dt.Rows.Count;

                  List<int> lstDistinctGradeid = dt.AsEnumerable().Select(a => Convert.ToInt32(a["gradeId"])).Distinct().ToList();

                  if (noOfResult > 0)
                  {
                      // Keeps only the column codes whose grade appears in the loaded rows. For
                      // example, if the rows hold only grades 3 and 5, columns defined for grade 7
                      // are not greyed.
                      List<string> lstColmn = lstSalaryColumn == null ? null : lstSalaryColumn.Where(a => lstDistinctGradeid.Any(b => b.Equals(a.objGrade.GradeId))).Select(a=>a.col_code).ToList();
                      // Grid column n is tagged with the code of structure entry n-1. With three
                      // entries, sctcnt is 4, and columns 1 to 3 are tagged. Column 0 keeps no
                      // tag.
                      int sctcnt = lstSalaryStructure.Count + 1;
                      for (int scount = 1; scount < sctcnt; scount++)
                      {
                          FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, scount].Tag = lstSalaryStructure[scount - 1].col_code;

                          if (lstColmn != null)
                          {
                              // The header tag written just above is read back here and compared
                              // with the grey-list codes.
                              if (lstColmn.Exists(a => a.Equals(SpreadFunctions.GetColumnHeaderTag(FpSpread1, scount))))
                              {
                                  FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, scount].BackColor = Color.LightGray;
                              }
                          }
              
                          FpSpread1.ActiveSheetView.Columns[scount].Margin = new Inset(3, 0, 3, 0);

                          FpSpread1.ActiveSheetView.ColumnHeader.Columns[scount].Font.Size = D_SK_LEAVE;
                          FpSpread1.ActiveSheetView.Columns[scount].Font.Size = D_SK_LEAVE;

                          if (scount > 7)
                          {
                              FpSpread1.ActiveSheetView.Columns[scount].CellType = SpreadFunctions.DoubleCellType();
                          }
                          if (lstLoanColumns != null)
                          { 
                              if (lstLoanColumns.Exists(a => a.col_code == SpreadFunctions.GetColumnHeaderTag(FpSpread1, scount)))
                              {
                                  SpreadFunctions.LockColumn(FpSpread1, scount);
                              }
                          }
                          if (lstFixedCol != null && objsetup !=null && objsetup.SetupValue=="1") {
                              if (lstFixedCol.Exists(a => a.col_code == SpreadFunctions.GetColumnHeaderTag(FpSpread1, scount)))
                              {
                                  SpreadFunctions.LockColumn(FpSpread1, scount);
                              }
                          }
                      }
                      // Columns 0 to 4 and column 7 stay in the data but are hidden. Columns 5 and
                      // 6 are shown and locked. FrozenColumnCount 7 keeps columns 0 to 6 fixed
                      // when the grid scrolls sideways.
                      FpSpread1.ActiveSheetView.Columns[0].Visible = false;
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

                      FpSpread1.ActiveSheetView.Columns[7].CellType = SpreadFunctions.Month_DailyComboBoxCellType();
                      // These are the AtPaySalary column definitions for each grade in the grid. A
                      // cell is editable only when its column code is defined for that row's
                      // grade.
                      List<SalaryColumn> lstattendancecol = objSalaryColumnManager.GetList(lstDistinctGradeid, lstProcessBo);

                      for (int row = 0; row < FpSpread1.ActiveSheetView.Rows.Count; row++)
                      {
                          // The loop starts at column 8 because the earlier columns are hidden,
                          // locked or hold the combo box.
                          for (int scolumn = 8; scolumn < sctcnt; scolumn++)
                          {

                              // For example, if grade 2 defines only "BONUS", then on a grade-2
                              // row every other column from 8 onward is locked.
                              if (!lstattendancecol.Exists(a => a.col_code == SpreadFunctions.GetColumnHeaderTag(FpSpread1, scolumn) && a.objGrade.GradeId == SpreadFunctions.GetCellValue<int>(FpSpread1, row, 2)))
                              {
                                  SpreadFunctions.LockCell(FpSpread1, row, scolumn);
                              }
                              
                              if (lstPolicies != null)
                              {
                                  if (lstPolicies.Exists(a => a.Col_code == SpreadFunctions.GetColumnHeaderTag(FpSpread1, scolumn) && a.emp_code == SpreadFunctions.GetCellValue<int>(FpSpread1, row, 1)))
                                  {
                                      // The Exists check before this line ensures a match is
                                      // found, so FirstOrDefault returns that employee's premium
                                      // for this column code.
                                      FpSpread1.ActiveSheetView.Cells[row, scolumn].Value = lstPolicies.Where(a => a.Col_code == SpreadFunctions.GetColumnHeaderTag(FpSpread1, scolumn) && a.emp_code == SpreadFunctions.GetCellValue<int>(FpSpread1, row, 1)).Select(a => a.PremiumAmt).FirstOrDefault();
                                  }
                              }
                          }
                          if (dtHeadVal != null)
                          {
                              // If the employee has no row in dtHeadVal, earnings are taken as 0.
                              // Conversion.Val turns an empty netpaid into 0, so unpaid employees
                              // are not highlighted.
                              DataRow drHeadVal = dtHeadVal.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == SpreadFunctions.GetCellValue<int>(FpSpread1, row, 1)).FirstOrDefault();
                              double ErningToDate = drHeadVal == null ? 0 : Conversion.Val(drHeadVal["netpaid"].ToString()); ;
                              // Only a negative net paid value colours columns 5 and 6 of the row.
                              // A value of exactly 0 is not highlighted.
                              if (ErningToDate < 0)
                              {
                                  FpSpread1.ActiveSheetView.Cells[row, 5].BackColor = Color.LightSalmon;
                                  FpSpread1.ActiveSheetView.Cells[row, 6].BackColor = Color.LightSalmon;
                              }
                              // LockRows is empty when EnableAdjRound is true, so no row is locked
                              // in that case.
                              if (LockRows.Contains(SpreadFunctions.GetCellValue<int>(FpSpread1, row, 1)))
                              {
                                  SpreadFunctions.LockRow(FpSpread1, row);
                              }
                          }
                      }

                      // Pages show 100 rows each, and the pager sits at the top with five page
                      // links.
                      FpSpread1.Width = Unit.Percentage(98);
                      FpSpread1.Height = 500;
                      FpSpread1.Pager.Mode = FarPoint.Web.Spread.PagerMode.Both;
                      FpSpread1.Pager.Align = HorizontalAlign.Right;
                      FpSpread1.Pager.Font.Bold = true;
                      FpSpread1.Pager.Position = FarPoint.Web.Spread.PagerPosition.Top;
                      FpSpread1.Pager.PageCount = 5;
                      FpSpread1.ActiveSheetView.PageSize = 100;

                      // With EditModeReplace set, typing into a cell replaces its value instead of
                      // adding to the existing text.
                      FpSpread1.EditModeReplace = true;
                      FpSpread1.CommandBar.Visible = false;
                      FpSpread1.ActiveSheetView.RowHeader.Visible = false;
                  }
                  else
                  {
                      ErrorMsg = SylaTec.Properties.Resources.NoEmployeeFound;
                  }
              }
              else
              {
                  // A null structure list is treated as "no columns". The column manager's own
                  // error takes priority over the generic NoDetails message.
                  if (objSalaryColumnManager.ErrorMsg != string.Empty)
                  {
                      ErrorMsg = objSalaryColumnManager.ErrorMsg;
                  }
                  else
                  {
                      ErrorMsg = SylaTec.Properties.Resources.NoDetails;
                  }
              }
          }
          catch (Exception Ex)
          {
              Type t = Type.GetType(MYNAMESPACE);
              // The exception is only logged. The caller sees the generic PayBasketFillError in
              // ErrorMsg.
              ExceptionHandler.ExceptionLog(SylaTec.Properties.Resources.PayBasketFillError, Ex, t, ExceptionHandler.ExceptionType.InnerException);
              ErrorMsg = SylaTec.Properties.Resources.PayBasketFillError;
          }

          return noOfResult;
      }
  }
}
