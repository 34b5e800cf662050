/*
 * Fills a FarPoint web spread with the salary-structure grid for many employees at once. It loads
 * the salary head columns, pulls the pay rows into a DataTable and binds that table as the sheet's
 * data model. In checker and reject modes the rows are cut to one page and the employee filter is
 * narrowed to those codes; when proposed values are in play, rows are swapped for approved values
 * where the proposal check allows it, and employees left without one are tagged for highlighting.
 * The sheet is then laid out by fixed column positions, with hidden key columns, frozen leading
 * columns, combo cell types and per-cell locks for heads the row's grade lacks. Finally the
 * employee filter is restored and, for the Salary pay type, rows of employees with pending
 * proposals are locked and reported through IsApprovalPending.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SpineDBHelper;
using System.Web;
using SylaTec;
using SpineEssData;
using System.Web.UI.WebControls;
using DraroTro.BO;
using System.Web.UI;
using System.Linq;
using DaldeNix.DAL;
using SpinePayCommon.BO;

using FarPoint.Web.Spread;
using FarPoint.Web.Spread.Model;
using DaldeNix.DAL;
using DraroTro.BO.Salary;
using DraroTro.DAL;
using ListItem = FarPoint.Web.Spread.ListItem;



namespace DaldeNix.BLL
{
    public partial class SalaryStructureManager
    {
        /// <summary>
        /// Returns the number of rows bound, which is 0 when no salary columns come back or when an
        /// exception is thrown before binding. makerCheckerType "C", "M" or "R" shifts the layout,
        /// and "C" and "R" also page the rows here.
        /// </summary>
        public int FillSpreadMultipleSalary(FarPoint.Mvc.Spread.FpSpread FpSpread1, StandardFilters objStandardFilters, out bool IsApprovalPending, string makerCheckerType, bool IsMultipleStruct = false)
        {
            // Defaults are 8 and 9; for "C", "M" and "R" both move one column right, to 9 and 10.
            // Month_DailyIndex is the column that becomes the currency combo or is hidden, and it
            // marks where the numeric cell types start; ApproveRejectIndex is where the per-cell
            // lock scan starts.
            int i = 0; int Month_DailyIndex = 8; int ApproveRejectIndex = 9;
            if (makerCheckerType == "C" || makerCheckerType == "M" || makerCheckerType == "R")
            {
                Month_DailyIndex = 9;
                ApproveRejectIndex = 10;
            }
            IsApprovalPending = false;

            // Maps emp_code to "G" when an approved row replaced the displayed one, or to "R" when
            // the proposal check gave no approved row; only "R" rows are tinted later.
            Dictionary<int, string> dtese = new Dictionary<int, string>();
            try
            {
                objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                DraroTro.BLL.CurrencyManager objCurrencyManager = new DraroTro.BLL.CurrencyManager(objSpineUserIdentity);
                List<object> lstSalColumnType = new List<object>();
                lstSalColumnType.Add(DraroTro.BO.Salary.SalaryColumn.SalaryColumnType.Earning);
                lstSalColumnType.Add(DraroTro.BO.Salary.SalaryColumn.SalaryColumnType.ManualEarning);
                lstSalColumnType.Add(DraroTro.BO.Salary.SalaryColumn.SalaryColumnType.Deduction);
                lstSalColumnType.Add(DraroTro.BO.Salary.SalaryColumn.SalaryColumnType.Reimbursement);
                lstSalColumnType.Add(DraroTro.BO.Salary.SalaryColumn.SalaryColumnType.ManualDeduction);
                // Saved because checker and reject modes overwrite EmployeeID with the page's
                // codes; it is put back after the grid is built.
                string filterEmployeeID = objStandardFilters.EmployeeID;
                int Pagesize = 0;
                Pagesize = objStandardFilters.PageSize;
                // The column query runs with PageSize 0. The caller's value is put back just
                // before the row query, and only when columns come back.
                objStandardFilters.PageSize = 0;
                List<SalaryColumn> lstSalColCodeName = objSalaryColumnManager.GetColCodesAndNamesForSpread(objStandardFilters, lstSalColumnType, 0, true, makerCheckerType);
                // A null column list skips all binding and sets "Salary Head is not defined."
                // unless the column manager already reported its own error.
                if (lstSalColCodeName != null)
                {
                    objStandardFilters.PageSize = Pagesize;
                    DataTable dt = GetAtPaySalaryAndDaysList(objStandardFilters, lstSalColCodeName, 0, 0, false, IsMultipleStruct, false);
                    if ((makerCheckerType == "C" || makerCheckerType == "R") && dt.Rows.Count > 0)
                    {
                        // Keeps only the first PageSize rows. For example, with PageSize 50 and
                        // 120 rows, 50 stay and EmployeeID becomes their emp_code values joined by
                        // commas.
                        dt = dt.AsEnumerable()
                                  .Take(objStandardFilters.PageSize)
                                  .CopyToDataTable();

                        objStandardFilters.EmployeeID = string.Join(",", dt.AsEnumerable().Select(a => Convert.ToString(a["emp_code"])).ToList());
                    }

                    if (IsProposed && (dt != null && dt.Rows.Count > 0))
                    {
                        DataTable objApprovedDt = null;
                        DataRow objApprovedRow = null;
                        // ExtraFilterCond is cleared for the second query, which passes true as
                        // its last argument. It is then set to "M", which also makes the SlipSrNo
                        // column get appended below.
                        objStandardFilters.ExtraFilterCond = "";
                        objApprovedDt = GetAtPaySalaryAndDaysList(objStandardFilters, lstSalColCodeName, 0, 0, false, IsMultipleStruct, true);
                        objStandardFilters.ExtraFilterCond = "M";
                        if (!(objApprovedDt == null || objApprovedDt.Rows.Count == 0))
                        {
                            foreach (DataRow dr in dt.Rows)
                            {
                                objApprovedRow = null;
                                // When the dictionary is null the row is left unchanged and gets
                                // no entry in dtese. Both branches below run the same lookup, so a
                                // row is looked up when key 0 is present or any value is "Y".
                                Dictionary<int, string> dicProCheck = objSalaryStructureDB.CheckEmpExistsInEmpayProposed(Convert.ToInt32(dr["emp_code"]));
                                if (dicProCheck != null)
                                {
                                    if (dicProCheck.ContainsKey(0))
                                    {
                                        objApprovedRow = objApprovedDt.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"])).FirstOrDefault();
                                    }
                                    else if (!dicProCheck.ContainsKey(0) && dicProCheck.ContainsValue("Y"))
                                    {
                                        objApprovedRow = objApprovedDt.AsEnumerable().Where(a => Convert.ToInt32(a["emp_code"]) == Convert.ToInt32(dr["emp_code"])).FirstOrDefault();
                                    }
                                    if (objApprovedRow != null)
                                    {
                                        // Copies the approved row's values over the displayed row
                                        // position by position, so both tables must share the same
                                        // column order.
                                        dr.ItemArray = objApprovedRow.ItemArray;
                                        // A repeated emp_code in dt makes Dictionary.Add throw
                                        // ArgumentException, which ends in the catch block.
                                        dtese.Add(Convert.ToInt32(dr["emp_code"]), "G");
                                    }
                                    else
                                    {
                                        dtese.Add(Convert.ToInt32(dr["emp_code"]), "R");
                                    }
                                }
                            }

                        }
                    }



                    // Holds for "M" set above or for any non-empty value the caller passed; the
                    // appended SlipSrNo column is hidden in the column loop.
                    if (!string.IsNullOrEmpty(objStandardFilters.ExtraFilterCond))
                    {
                        lstSalColCodeName.Add(new SalaryColumn { col_code = "SlipSrNo", col_name = "SlipSrNo" });
                    }
                    SetGroupFlagValue(dt, lstSalColCodeName);
                    // Later code uses dt's row index as the sheet row index, so the sheet's row
                    // order must match dt.
                    DefaultSheetDataModel dataModel = new DefaultSheetDataModel(dt);
                    FpSpread1.ActiveSheetView.DataModel = dataModel;
                    i = dt.Rows.Count;
                    if (i > 0)
                    {
                        int colIndex;
                        // Counted after SlipSrNo may have been added, so the lock scan below also
                        // reaches that column.
                        int ndsTotalRows = lstSalColCodeName.Count;
                        // Grid column j+1 holds list entry j, because grid column 0 comes before
                        // the salary columns.
                        for (int j = 0; j < ndsTotalRows; j++)
                        {
                            if (lstSalColCodeName[j].col_code == "SlipSrNo")
                            {
                                FpSpread1.ActiveSheetView.Columns[j + 1].Visible = false;
                            }
                            // The col_code stored as the header Tag is what GetColumnHeaderTag
                            // reads back in the lock scan.
                            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, j + 1].Tag = lstSalColCodeName[j].col_code;
                            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, j + 1].Note = lstSalColCodeName[j].col_code;

                            FpSpread1.ActiveSheetView.Columns[j + 1].Margin = new Inset(3, 0, 3, 0);

                            FpSpread1.ActiveSheetView.ColumnHeader.Columns[j + 1].Font.Size = FontUnit.Point(10);
                            FpSpread1.ActiveSheetView.Columns[j + 1].Font.Size = FontUnit.Point(10);
                            colIndex = j;
                            // Note that this indexes Columns[colIndex], not j+1. With
                            // Month_DailyIndex 8, entries from j = 9 onward get the whole-number
                            // double cell type.
                            if (colIndex > Month_DailyIndex)
                            {
                                FpSpread1.ActiveSheetView.Columns[colIndex].CellType = SpreadFunctions.DoubleCellTypeWithOutDecimal();
                            }

                        }

                        // Columns 5 and 6 are read-only; they are also the two cells tinted
                        // LightCyan for "R" employees.
                        FpSpread1.ActiveSheetView.Columns[5].Width = 50;
                        FpSpread1.ActiveSheetView.Columns[5].Locked = true;
                        FpSpread1.ActiveSheetView.Columns[6].Width = cTotRows;
                        FpSpread1.ActiveSheetView.Columns[6].Locked = true;
                        // Freezes columns 0 to 7 in checker and reject modes, and columns 0 to 6
                        // otherwise.
                        if (makerCheckerType == "C" || makerCheckerType == "R")
                        {
                            FpSpread1.ActiveSheetView.FrozenColumnCount = 8;
                        }
                        else
                        {
                            FpSpread1.ActiveSheetView.FrozenColumnCount = 7;
                        }

                        FpSpread1.ActiveSheetView.Columns[7].CellType = SpreadFunctions.Month_DailyComboBoxCellType();
                        // Column 8 is the approve/reject combo, built for the given mode and
                        // visible only in "C" and "R".
                        FpSpread1.ActiveSheetView.Columns[8].CellType = SpreadFunctions.ApproveRejectComboBoxCellType(makerCheckerType);
                        // Columns 0 to 4 are hidden. Column 1 still holds emp_code and column 2
                        // the grade id, and both are read below.
                        FpSpread1.ActiveSheetView.Columns[0].Visible = false;
                        FpSpread1.ActiveSheetView.Columns[1].Visible = false;
                        FpSpread1.ActiveSheetView.Columns[2].Visible = false;
                        FpSpread1.ActiveSheetView.Columns[3].Visible = false;
                        FpSpread1.ActiveSheetView.Columns[4].Visible = false;
                        if (makerCheckerType != "C" && makerCheckerType != "R")
                        {
                            FpSpread1.ActiveSheetView.Columns[8].Visible = false;
                        }


                        // Builds a combo with a leading "Select" item whose value is empty,
                        // followed by one item per currency with text CurrencyName and value
                        // CurrencyId. Three currencies give four items, and a null list gives only
                        // "Select".
                        if (SpineDBHelper.SpinePayFilters.currencyRequired)
                        {
                            List<DraroTro.BO.Currency> lstCurrencies; lstCurrencies = objCurrencyManager.GetList();
                            ComboBoxCellType currType = new ComboBoxCellType();
                            if (lstCurrencies != null)
                            {
                                ListItem[] items1 = new ListItem[(lstCurrencies.Count + 1)];
                                ListItem lstItem = new ListItem();
                                lstItem.Text = "Select"; lstItem.Value = "";
                                items1[0] = lstItem;

                                for (int j = 1; j <= lstCurrencies.Count; j++)
                                {
                                    lstItem = new ListItem();
                                    lstItem.Text = lstCurrencies[j - 1].CurrencyName;
                                    lstItem.Value = lstCurrencies[j - 1].CurrencyId.ToString();
                                    items1[j] = lstItem;
                                }
                                currType.ListItems = items1;
                            }
                            else
                            {
                                ListItem[] items1 = new ListItem[1];
                                ListItem lstItem = new ListItem();
                                lstItem.Text = "Select"; lstItem.Value = "";
                                items1[0] = lstItem;
                                currType.ListItems = items1;
                            }
                            currType.ShowButton = true;
                            FpSpread1.ActiveSheetView.Columns[Month_DailyIndex].CellType = currType;


                        }
                        else
                        {
                            // When currency is not required, the Month_DailyIndex column is hidden
                            // instead.
                            FpSpread1.ActiveSheetView.Columns[Month_DailyIndex].Visible = false;
                        }

                        // All heads of the five column types; each head carries its grade, and
                        // this list decides which cells of a row stay editable.
                        List<SalaryColumn> lstSalColHead = objSalaryColumnManager.GetList<object>(0, lstSalColumnType);
                        if (lstSalColHead != null)
                        {

                            int emp_code1 = 0;
                            for (int j = 0; j < FpSpread1.ActiveSheetView.Rows.Count; j++)
                            {
                                // Tinting only applies in maker mode with proposed data. Column 1
                                // is cast straight to int, so a value of any other type throws and
                                // ends in the catch block.
                                if (IsProposed && dtese != null && dtese.Count > 0 && makerCheckerType == "M")
                                {
                                    emp_code1 = (int)FpSpread1.ActiveSheetView.Cells[j, 1].Value;
                                    if (dtese.ContainsKey(emp_code1))
                                    {
                                        if (dtese[emp_code1] == "R")
                                        {
                                            FpSpread1.ActiveSheetView.Cells[j, 6].BackColor = System.Drawing.Color.LightCyan;
                                            FpSpread1.ActiveSheetView.Cells[j, 5].BackColor = System.Drawing.Color.LightCyan;
                                        }

                                    }

                                }

                                // The loop starts at ApproveRejectIndex but skips that column
                                // itself, so only the salary-head columns that follow it are
                                // checked. It runs through ndsTotalRows, the last grid column
                                // mapped to a salary column.
                                for (int r = ApproveRejectIndex; r <= ndsTotalRows; r++)
                                {
                                    if (r != ApproveRejectIndex)
                                    {
                                        string s = SpreadFunctions.GetColumnHeaderTag(FpSpread1, r);
                                        // A cell is locked when no head has this column's code for
                                        // the grade in the row's column 2.
                                        if (!lstSalColHead.Exists(a1 => (a1.col_code == s && a1.objGrade.GradeId == (int)FpSpread1.ActiveSheetView.Cells[j, 2].Value)))
                                        {
                                            // These day and point columns stay editable even when
                                            // the grade has no matching head.
                                            if (s!="tot_day"&&s!="day_present"&&s!="mda_point"&&s!="plb_point"&&s!="cri_point")
                                            { SpreadFunctions.LockCell(FpSpread1, j, r); }
                                            
                                        }
                                    }
                                }
                            }
                        }

                      

                        // Fixed presentation settings: 98 percent width, 500 pixel height, pager
                        // on top, 1000 rows per page, replace-on-edit and client-side auto
                        // calculation.
                        FpSpread1.Width = Unit.Percentage(98);
                        FpSpread1.Height = Unit.Pixel(500);
                        FpSpread1.Pager.Mode = FarPoint.Web.Spread.PagerMode.Both;
                        FpSpread1.Pager.Align = HorizontalAlign.Right;
                        FpSpread1.Pager.Font.Bold = true;
                        FpSpread1.Pager.Position = FarPoint.Web.Spread.PagerPosition.Top;
                        FpSpread1.Pager.PageCount = 5;
                        FpSpread1.ActiveSheetView.PageSize = 1000;
                        FpSpread1.EditModeReplace = true;
                        FpSpread1.CommandBar.Visible = false; ;
                        FpSpread1.ActiveSheetView.RowHeader.Visible = false;
                        FpSpread1.ClientAutoCalculation = true;
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(objSalaryColumnManager.ErrorMsg))
                    {
                        ErrorMsg = "Salary Head is not defined.";
                    }
                }
                // Puts back the filter that checker and reject modes narrowed, before it is used
                // for the proposed-employee query below.
                objStandardFilters.EmployeeID = filterEmployeeID;
                if (objSalaryPayType == DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Salary)
                {
                    DataTable dtpro = objSalaryStructureDB.GetProposedEmployeeList(objStandardFilters);
                    // This is null when the sheet's model is not a DefaultSheetDataModel, and then
                    // nothing is locked.
                    DataTable dtSpread = (FpSpread1.ActiveSheetView.DataModel as DefaultSheetDataModel)?.DataSource as DataTable;

                    if (dtpro != null && dtpro.Rows.Count > 0 && dtSpread != null && dtSpread.Rows.Count > 0)
                    {
                        int emp_code = 0;
                        int rowIndex = 0;
                        for (int ij = 0; ij < dtpro.Rows.Count; ij++)
                        {
                            // The first column of the proposed list is read as the emp_code.
                            emp_code = Convert.ToInt32(dtpro.Rows[ij][0]);
                            var IsRow = dtSpread.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == emp_code).FirstOrDefault();

                            if (IsRow != null)
                            {
                                // The DataTable row index is used as the spread row index. Any
                                // match locks the whole row and sets IsApprovalPending to true.
                                rowIndex = dtSpread.Rows.IndexOf(IsRow);
                                SpreadFunctions.LockRow(FpSpread1, rowIndex);
                                IsApprovalPending = true;
                            }
                        }




                    }




                }
            }
            catch (Exception ex)
            {
                // Logs the exception and sets ErrorMsg to the resource text. i keeps whatever
                // count was already set, so a failure after binding still returns the row count.
                Type currType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot Fill Spread For Multiple Salary Structure.", ex, currType, ExceptionHandler.ExceptionType.Technical);
                ErrorMsg = SylaTec.Properties.Resources.FailedToFillList;
            }
            return i;

        }

    }
}
