/*
 * Static helpers for FarPoint Spread grids that read tags and typed values from the active sheet,
 * lock cells, rows or columns, and build combo-box, currency and double cell types. Most helpers
 * take the control as dynamic, so member lookups resolve only at runtime, while ColCount and
 * RowCount take the MVC control and cast it to the Web control. The only shared state is the pair
 * of amount limits, which bound the numeric cell types and appear in their error messages. Each
 * method works alone and needs no call order.
 */
using System;
using System.Linq;
using FarPoint.Mvc.Spread;
using FarPoint.Web.Spread;
using System.Web.UI.WebControls;
using Microsoft.VisualBasic;
using System.Globalization;
using System.Drawing;

namespace SylaTec
{
    public class SpreadFunctions
    {
        /// <summary>
        /// Upper and lower bound read by CurrencyCellType, DoubleCellType and
        /// DoubleCellTypeWithOutDecimal; CurrencyCellType converts both to decimal, and 9999999999
        /// fits exactly.
        /// </summary>
        public static readonly double MaxAmountLimit = 9999999999;
        public static readonly double MinAmountLimit = -9999999999;

        /// <summary>
        /// Get Tag value for FpSpread cell.
        /// </summary>
        /// <param name="FpSpread1">FpSpread Control</param>
        /// <param name="iRowIndex">Row Index</param>
        /// <param name="iColIndex">Column Index</param>
        /// <returns></returns>
        public static string GetCellTag(dynamic FpSpread1, int iRowIndex, int iColIndex)
        {
            // Starts as empty so a cell with a null Tag gives "" rather than null.
            string strCellTag = "";

            if (FpSpread1.ActiveSheetView.Cells[iRowIndex, iColIndex].Tag != null)
            {
                strCellTag = Convert.ToString(FpSpread1.ActiveSheetView.Cells[iRowIndex, iColIndex].Tag);
            }

            return strCellTag;
        }

        /// <summary>
        /// Get Value for FpSpread cell.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="FpSpread1">FpSpread Control</param>
        /// <param name="iRowIndex">Row Index</param>
        /// <param name="iColIndex">Column Index</param>
        /// <returns></returns>
        public static T GetCellValue<T>(dynamic FpSpread1, int iRowIndex, int iColIndex)
        {
            // Reads the raw Value once; the branch chosen by T then replaces it with a converted
            // object before the final cast.
            object FpSpreadCell = FpSpread1.ActiveSheetView.Cells[iRowIndex, iColIndex].Value;

            if (typeof(T) == typeof(double))
            {
                // string.Concat turns a null Value into "", which Val reads as 0; Val also reads
                // only the leading numeric part, so "12.5abc" gives 12.5.
                FpSpreadCell = Conversion.Val(string.Concat(FpSpreadCell));
            }
            else if (typeof(T) == typeof(int))
            {
                // Convert.ToInt32 rounds the double to the nearest integer, with halves going to
                // the even neighbour: 2.5 gives 2, 3.5 gives 4.
                FpSpreadCell = Convert.ToInt32(Conversion.Val(string.Concat(FpSpreadCell)));
            }
            else if (typeof(T) == typeof(string))
            {
                FpSpreadCell = Convert.ToString(FpSpreadCell);
            }
            else if (typeof(T) == typeof(DateTime))
            {
                // Only a non-empty Value goes through Convert.ToDateTime, which parses strings
                // with the current culture.
                if (FpSpreadCell != null && FpSpreadCell.ToString() != "")
                {
                    FpSpreadCell = Convert.ToDateTime(FpSpreadCell);
                }
            }
            else if (typeof(T) == typeof(byte))
            {
                // Convert.ToByte gives 0 for null and throws OverflowException for values outside
                // 0 to 255.
                FpSpreadCell = Convert.ToByte(FpSpreadCell);
            }
            else if (typeof(T) == typeof(bool))
            {
                // Only the exact text "1" becomes true; "True", "Y", null or empty all become
                // false.
                if (FpSpreadCell != null && FpSpreadCell.ToString() != "")
                {
                    if (FpSpreadCell.ToString() == "1")
                    {
                        FpSpreadCell = true;
                    }
                    else
                    {
                        FpSpreadCell = false;
                    }
                }
                else
                {
                    FpSpreadCell = false;
                }
            }

            // For any T without a branch above, the raw Value is cast unchanged, so it must
            // already hold that exact type.
            return (T)FpSpreadCell;
        }

        /// <summary>
        /// Get Tag value for FpSpread Column Header.
        /// </summary>
        /// <param name="FpSpread1">FpSpread Control</param>
        /// <param name="iColIndex">Column Index</param>
        /// <returns>Tag value of FpSpread Column Header</returns>
        public static string GetColumnHeaderTag(dynamic FpSpread1, int iColIndex)
        {
            string strColumnHeaderTag = "";

            // Reads only row 0 of the column header, so tags on any further header rows are not
            // returned.
            if (FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, iColIndex].Tag != null)
            {
                strColumnHeaderTag = Convert.ToString(FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, iColIndex].Tag);
            }

            return strColumnHeaderTag;
        }
        /// <summary>
        /// count total column
        /// </summary>
        /// <param name="FpSpread1">FpSpread Control</param>        
        /// <returns></returns>
        public static int ColCount(FarPoint.Mvc.Spread.FpSpread FpSpread1)
        {
            // Casts the MVC control to the Web control to reach ActiveSheetView; the count is for
            // the active sheet only.
            int iColCount = ((FarPoint.Web.Spread.FpSpread)FpSpread1).ActiveSheetView.ColumnCount;
            return iColCount;
        }
        /// <summary>
        /// count total row
        /// </summary>
        /// <param name="FpSpread1">FpSpread Control</param>        
        /// <returns></returns>
        public static int RowCount(FarPoint.Mvc.Spread.FpSpread FpSpread1)
        {
            int iRowCount = ((FarPoint.Web.Spread.FpSpread)FpSpread1).ActiveSheetView.RowCount;
            return iRowCount;
        }

        /// <summary>
        /// Month Daily Combo Box
        /// </summary>       
        public static FarPoint.Web.Spread.ComboBoxCellType Month_DailyComboBoxCellType()
        {
            FarPoint.Web.Spread.ComboBoxCellType comboBox_CellType = new FarPoint.Web.Spread.ComboBoxCellType();
            // Fixed two-item list; array order sets the dropdown order, and the cell stores the
            // Value (D or M), not the Text.
            FarPoint.Web.Spread.ListItem[] lstItemArr = new FarPoint.Web.Spread.ListItem[2];

            FarPoint.Web.Spread.ListItem lstItem = new FarPoint.Web.Spread.ListItem
            {
                Text = "Daily",
                Value = "D"
            };

            lstItemArr[0] = lstItem;

            lstItem = new FarPoint.Web.Spread.ListItem
            {
                Text = "Monthly",
                Value = "M"
            };

            lstItemArr[1] = lstItem;

            comboBox_CellType.ListItems = lstItemArr;
            // Shows the dropdown button on the cell.
            comboBox_CellType.ShowButton = true;

            return comboBox_CellType;
        }

        /// <summary>
        /// Approve Reject Combo Box
        /// </summary>       
        public static FarPoint.Web.Spread.ComboBoxCellType ApproveRejectComboBoxCellType(string makerCheckerType = "")
        {
            FarPoint.Web.Spread.ComboBoxCellType comboBox_CellType = new FarPoint.Web.Spread.ComboBoxCellType();
            // Always three items in the order Pending, then Approve or Review, then Reject.
            FarPoint.Web.Spread.ListItem[] lstItemArr = new FarPoint.Web.Spread.ListItem[3];

            FarPoint.Web.Spread.ListItem lstItem = new FarPoint.Web.Spread.ListItem
            {
                Text = "Pending",
                Value = "N"
            };

            lstItemArr[0] = lstItem;

            // The match is exact and case-sensitive: "R" gives Review, while "r", "" or null give
            // Approve. Both items store Y, so the stored value is the same either way and only the
            // label changes.
            if (!string.IsNullOrWhiteSpace(makerCheckerType) && makerCheckerType == "R")
            {
                lstItem = new FarPoint.Web.Spread.ListItem
                {
                    Text = "Review",
                    Value = "Y"
                };
                lstItemArr[1] = lstItem;
            }
            else
            {
                lstItem = new FarPoint.Web.Spread.ListItem
                {
                    Text = "Approve",
                    Value = "Y"
                };

                lstItemArr[1] = lstItem;
            }
            
            // Filled regardless of makerCheckerType, so all three slots are always set.
            lstItem = new FarPoint.Web.Spread.ListItem
            {
                Text = "Reject",
                Value = ""
            };

            lstItemArr[2] = lstItem;

            comboBox_CellType.ListItems = lstItemArr;
            comboBox_CellType.ShowButton = true;            

            return comboBox_CellType;
        }

        /// <summary>
        /// Locks a particular cell.
        /// </summary>
        /// <param name="FpSpread1">FpSpread Control</param>
        /// <param name="iRowIndex">Row Index</param>
        /// <param name="iColIndex">Column Index</param>
        public static void LockCell(dynamic FpSpread1, int iRowIndex, int iColIndex)
        {
            // The dynamic cell is converted to Cell, then locked and tinted MistyRose, the same
            // colour LockRow, LockColumn and LockCurrencyCell use for read-only areas.
            Cell FpSpreadCell = FpSpread1.ActiveSheetView.Cells[iRowIndex, iColIndex];
            FpSpreadCell.Locked = true;
            FpSpreadCell.BackColor = Color.MistyRose;
        }

        /// <summary>
        /// Locks a particular Row.
        /// </summary>
        /// <param name="FpSpread1">FpSpread Control</param>
        /// <param name="iRowIndex">Row Index</param>        
        public static void LockRow(dynamic FpSpread1, int iRowIndex)
        {
            // Locks and colours the whole row object on the active sheet rather than its cells one
            // by one.
            FpSpread1.ActiveSheetView.Rows[iRowIndex].Locked = true;
            FpSpread1.ActiveSheetView.Rows[iRowIndex].BackColor = Color.MistyRose;
        }

        /// <summary>
        /// Locks a particular Column.
        /// </summary>
        /// <param name="FpSpread1">FpSpread Control</param>        
        /// <param name="iColIndex">Column Index</param>
        public static void LockColumn(dynamic FpSpread1, int iColIndex)
        {
            // Column-level counterpart of LockRow, with the same lock flag and background.
            FpSpread1.ActiveSheetView.Columns[iColIndex].Locked = true;
            FpSpread1.ActiveSheetView.Columns[iColIndex].BackColor = Color.MistyRose;
        }

        /// <summary>
        /// Format a the cell as a Currency cell and lock it.
        /// </summary>
        /// <param name="FpSpread1">FpSpread Control</param>
        /// <param name="iRowIndex">Row Index</param>
        /// <param name="iColIndex">Column Index</param>
        public static void LockCurrencyCell(dynamic FpSpread1, int iRowIndex, int iColIndex)
        {
            Cell FpSpreadCell = FpSpread1.ActiveSheetView.Cells[iRowIndex, iColIndex];

            // Unlike CurrencyCellType, sets no minimum, maximum or error message; only the group
            // separator and symbol are changed on a new NumberFormatInfo, so other settings keep
            // its culture-independent defaults.
            FarPoint.Web.Spread.CurrencyCellType currencyCellType = new FarPoint.Web.Spread.CurrencyCellType();
            NumberFormatInfo numberFormat1 = new NumberFormatInfo();
            numberFormat1.CurrencyGroupSeparator = ",";
            numberFormat1.CurrencySymbol = "";//no currency type for indian
            currencyCellType.NumberFormat = numberFormat1;

            // The cell type is set before locking, so the cell shows the currency format while
            // staying read-only.
            FpSpreadCell.CellType = currencyCellType;
            FpSpreadCell.BackColor = Color.MistyRose;
            FpSpreadCell.Locked = true;

        }

        /// <summary>
        /// Builds a currency cell type with decimalDigits places (default 2), bounded by
        /// MinAmountLimit and MaxAmountLimit.
        /// </summary>
        public static FarPoint.Web.Spread.CurrencyCellType CurrencyCellType(int decimalDigits = 2)
        {
            FarPoint.Web.Spread.CurrencyCellType currencyCellType = new FarPoint.Web.Spread.CurrencyCellType();
            NumberFormatInfo numberFormat1 = new NumberFormatInfo();
            numberFormat1.CurrencyGroupSeparator = ",";
            // An empty symbol shows amounts as grouped numbers, for example 1,234,567.50 with two
            // digits.
            numberFormat1.CurrencySymbol = "";//no currency type for indian
            numberFormat1.CurrencyDecimalDigits = decimalDigits;
            currencyCellType.NumberFormat = numberFormat1;
            currencyCellType.MaximumValue = Convert.ToDecimal(MaxAmountLimit);
            currencyCellType.MinimumValue = Convert.ToDecimal(MinAmountLimit);
            // The message is built from the RangeBetween resource format with the two limits, then
            // the digit count; with decimalDigits 3 it ends "Upto 3 decimals allowed."
            currencyCellType.ErrorMessage = "Value(ex:12345.50), " + string.Format(Properties.Resources.RangeBetween, MinAmountLimit, MaxAmountLimit) + " Upto " + decimalDigits + " decimals allowed.";

            return currencyCellType;
        }

        /// <summary>
        /// Same bounds as DoubleCellType, but CurrencyDecimalDigits is 0, and the message gives a
        /// whole-number example with no decimals clause.
        /// </summary>
        public static FarPoint.Web.Spread.DoubleCellType DoubleCellTypeWithOutDecimal()
        {

            FarPoint.Web.Spread.DoubleCellType doubleCellType = new FarPoint.Web.Spread.DoubleCellType();
            NumberFormatInfo numberFormat1 = new NumberFormatInfo();
            numberFormat1.CurrencyGroupSeparator = ",";
            numberFormat1.CurrencySymbol = "";//no currency type for indian
            numberFormat1.CurrencyDecimalDigits = 0;
            doubleCellType.NumberFormat = numberFormat1;
            // The double limits are assigned directly, with no decimal conversion as in
            // CurrencyCellType.
            doubleCellType.MaximumValue = MaxAmountLimit;
            doubleCellType.MinimumValue = MinAmountLimit;
            doubleCellType.ErrorMessage = "Value(ex:12345), " + string.Format(Properties.Resources.RangeBetween, MinAmountLimit, MaxAmountLimit);


            return doubleCellType;
        }

        /// <summary>
        /// Double cell type with the shared bounds and decimalDigits places, defaulting to 2.
        /// </summary>
        public static FarPoint.Web.Spread.DoubleCellType DoubleCellType(int decimalDigits = 2)
        {
            FarPoint.Web.Spread.DoubleCellType doubleCellType = new FarPoint.Web.Spread.DoubleCellType();
            NumberFormatInfo numberFormat1 = new NumberFormatInfo();
            numberFormat1.CurrencyGroupSeparator = ",";
            numberFormat1.CurrencySymbol = "";//no currency type for indian
            numberFormat1.CurrencyDecimalDigits = decimalDigits;
            doubleCellType.NumberFormat = numberFormat1;
            doubleCellType.MaximumValue = MaxAmountLimit;
            doubleCellType.MinimumValue = MinAmountLimit;
            // Same message layout as CurrencyCellType, so both types report the same range text
            // for the same digit count.
            doubleCellType.ErrorMessage = "Value(ex:12345.50), " + string.Format(Properties.Resources.RangeBetween, MinAmountLimit, MaxAmountLimit) + " Upto " + decimalDigits + " decimals allowed.";

            return doubleCellType;
        }

        /// <summary>
        /// Yes No Combo Box
        /// </summary>
        public static FarPoint.Web.Spread.ComboBoxCellType Yes_NoComboBoxCellType()
        {
            // Two items, Yes as Y and No as N; unlike the other combo builders, ShowButton is left
            // at its default.
            FarPoint.Web.Spread.ListItem[] lstItemArr = new FarPoint.Web.Spread.ListItem[2];

            FarPoint.Web.Spread.ListItem lstItem = new FarPoint.Web.Spread.ListItem();
            FarPoint.Web.Spread.ComboBoxCellType comboCell = new FarPoint.Web.Spread.ComboBoxCellType();

            lstItem.Text = "Yes";
            lstItem.Value = "Y";
            lstItemArr[0] = lstItem;

            lstItem = new FarPoint.Web.Spread.ListItem();
            lstItem.Text = "No";
            lstItem.Value = "N";
            lstItemArr[1] = lstItem;

            comboCell.ListItems = lstItemArr;

            return comboCell;
        }
    }
}
