/*
 * Manages TDS challan masters (Form16B) and their per-employee detail rows (Form16D), monthly TDS
 * adjustment edits, and a utility that raises challan taxable income. A FarPoint grid is the
 * working surface. LoadSpread shapes and empties it. FillSpread adds one row per qualifying
 * employee, built from deducted and deposited tax figures. SpreadCalculations splits each Amt to
 * Pay into cess, higher cess, surcharge and TDS, and SaveSpread writes the master and then the
 * grid rows inside one transaction on the shared DB object. The save, delete and validation
 * methods share the instance fields ErrorMsg and retVal, so a message set during validation is the
 * one the save methods return. Most public methods catch exceptions and log them to a file rather
 * than rethrowing.
 */
using FarPoint.Web.Spread;
using FarPoint.Web.Spread.Model;
using Microsoft.VisualBasic;
using SylaTec;
using DaldeNix.DAL;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.EmployeeInfo;
using DraroTro.BO.Salary;
using DraroTro.BO.Tax;
using DraroTro.DAL;
using DraroTro.DAL.EmployeeInfo;
using DaldeNix.DAL.Tax;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.UI.WebControls;

namespace DaldeNix.BLL.Tax
{
    /// <summary>
    /// Each instance is bound to one user identity. Its company code and challan DB object are
    /// fixed in the constructor, and the fields below carry state from one call to the next.
    /// </summary>
    public class TDSChallanEntryManager
    {
        #region Data Members
        /// <summary>
        /// Type name that every catch block resolves with Type.GetType and passes to the exception
        /// log.
        /// </summary>
        private const string MYNAMESPACE = "DaldeNix.BLL.Tax.Form16B";
        /// <summary>
        /// Challan data access, created once in the constructor and reused by every call. Because
        /// of this, the BeginTransForm16B, CommitTransForm16B and RollBackTransForm16B calls in
        /// SaveSpread all act on this one object, and so do the saves made between them.
        /// </summary>
        TDSChallanEntryDB objTDSChallanEntryDB = null;
        SpineUserIdentity objSpineUserIdentity = null;
        /// <summary>
        /// Replaced by a new EmployeeDB on each surcharge and cess recalculation in
        /// SpreadCalculations.
        /// </summary>
        EmployeeDB objEmployeeDB = null;
        /// <summary>
        /// Holds the last validation or save message. Validators write it through ref parameters,
        /// and SaveForm16B, SaveForm16D, SaveSpread and Save return it, so its value is shared
        /// across calls on the same instance.
        /// </summary>
        string ErrorMsg = "";
        /// <summary>
        /// Holds the result of the last master or detail DB call. Saves treat a value of 1 or more
        /// as success, and Delete treats 0 or more as success.
        /// </summary>
        int retVal = 0;
        /// <summary>
        /// Plain company code decrypted in the constructor. It is handed to every DB object this
        /// class creates.
        /// </summary>
        string mCompanyCode = string.Empty;

        //UserLog fields
        string pRemark = string.Empty;

        /// <summary>
        /// Grid column indexes used by LoadSpread, FillSpread, SpreadCalculations, UpdateFpSread
        /// and SaveSpread. The grand total SUM formulas turn these indexes into column letters.
        /// Inserting or reordering a column therefore means shifting every later constant and
        /// cTotColumns together.
        /// </summary>
        private const int C_EMP_CODE = 0;
        private const int C_COL_CODE = 1;
        private const int C_EMP_T_CODE = 2;
        private const int C_EMP_NAME = 3;
        /// <summary>
        /// Columns 4 to 6 and 7 to 9 form two groups of three under spanning header cells: the
        /// yearly deducted, deposited and balance amounts, then the same three for the selected
        /// month range.
        /// </summary>
        private const int C_YEARLY_TAX_DEDUCTED = 4;
        private const int C_YEARLY_TAX_DEPOSITED = 5;
        private const int C_YEARLY_TAX_BALANCE = 6;
        private const int C_RANGE_TAX_DEDUCTED = 7;
        private const int C_RANGE_TAX_DEPOSITED = 8;
        private const int C_RANGE_TAX_BALANCE = 9;
        /// <summary>
        /// First column that UpdateFpSread accepts edits for. SpreadCalculations splits the value
        /// in this column into the TDS, surcharge, cess and higher cess columns.
        /// </summary>
        private const int C_AMT_TO_PAY = 10;
        /// <summary>
        /// Feeds C_ADJUST_CESS and C_ADJUST_TDS in SpreadCalculations. The adjusted columns 12 to
        /// 14 are hidden but are still saved.
        /// </summary>
        private const int C_ADJUST_AMT = 11;
        private const int C_ADJUST_TDS = 12;
        private const int C_ADJUST_SUCHAGRE = 13;
        private const int C_ADJUST_CESS = 14;
        private const int C_TDS = 15;
        private const int C_SURCHARGE = 16;
        private const int C_CESS = 17;
        private const int C_HCESS = 18;
        /// <summary>
        /// Net paid over the selected range, taken from the grade's TDS query in FillSpread.
        /// </summary>
        private const int C_ACT_TAX_INCOME = 19;
        private const int C_TAX_RATE = 20;
        private const int C_REASON = 21;
        private const int C_SUR_APP = 22;
        /// <summary>
        /// Challan taxable income. SaveSpread writes a detail row only when this value is positive,
        /// and deletes an existing detail row when it is not.
        /// </summary>
        private const int C_TAX_INCOME = 23;
        private const int C_PAN_NO = 24;
        private const int C_PAN_IS_VALID = 25;
        /// <summary>
        /// C_U_TRANS_NO through C_FORM16D_SR_NO end the layout. The last four are hidden key
        /// columns. C_FROM_FY selects the rate rules in SpreadCalculations, and C_FORM16D_SR_NO
        /// holds the existing detail key, or 0 for a new row.
        /// </summary>
        private const int C_U_TRANS_NO = 26;
        private const int C_TANID = 27;
        private const int C_FROM_FY = 28;
        private const int C_TO_FY = 29;
        private const int C_FORM16D_SR_NO = 30;
        /// <summary>
        /// Column count, one more than the highest index, 30.
        /// </summary>
        private const int cTotColumns = 31;
        /// <summary>
        /// Module id written in the user log for TDS adjustment edits made through Save and
        /// SaveLog.
        /// </summary>
        public static string MODULENAME = "TDS Adjustment Entry";
        public int TDS = 15;
        public int SURCHARGE = 16;
        public int CESS = 17;
        public int HCESS = 18;

        #endregion

        #region Constructor

        /// <summary>
        /// Keeps the identity for user ids and for the managers created later, and decrypts the
        /// company code once so every DB object shares it.
        /// </summary>
        public TDSChallanEntryManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The company code is stored encrypted on the identity and is decrypted here with a
            // key derived by GlobalFunctions.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objTDSChallanEntryDB = new TDSChallanEntryDB(mCompanyCode, objSpineUserIdentity);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Validates and saves a challan master, then writes a user log entry. It returns an empty
        /// string on success. On failure it returns the validation message, or the resource save
        /// error when no message was set, or a fixed text after an exception.
        /// </summary>
        public string SaveForm16B(Form16B obj)
        {
            try
            {
                int srNo = 0;
                retVal = 0;

                // Only a master that passes validation reaches the database. Otherwise retVal
                // stays 0.
                if (ValidateDataForm16B(obj))
                {
                    // The key is read before the DB call, so the log mode reflects the record as
                    // it was passed in: 0 logs ADD and any other value logs EDIT.
                    srNo = obj.sr_no;
                    retVal = objTDSChallanEntryDB.SaveForm16B(obj);
                }
                // A DB result of 1 or more counts as saved. Anything lower, including the 0 left
                // by a failed validation, goes to the error branch.
                if (retVal >= 1)
                {
                    //Save User Log
                    pRemark = "Challan No. " + obj.ChallanNo;
                    AddLog
                        (srNo == 0 ? SpinePayCommon.BO.UserLog.UserLogMode.ADD : UserLog.UserLogMode.EDIT, pRemark);

                    return "";
                }
                else
                {
                    // Marks the failure in the shared field before the message is chosen.
                    retVal = -1;
                    if (ErrorMsg == string.Empty)
                    {
                        return SylaTec.Properties.Resources.SaveError;
                    }
                    else
                    {
                        return ErrorMsg;
                    }
                }
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Form16B.", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                return "Record not saved.";
            }
        }

        /// <summary>
        /// Saves one detail row and writes no user log. SaveSpread calls it once per grid row
        /// inside its transaction and stops at the first non-empty result.
        /// </summary>
        public string SaveForm16D(Form16D obj)
        {
            try
            {
                if (ValidateDataForm16D(obj))
                {
                    retVal = objTDSChallanEntryDB.SaveForm16D(obj);
                }
                if (retVal >= 1)
                {
                    return "";
                }
                else
                {
                    retVal = -1;
                    if (ErrorMsg == string.Empty)
                    {
                        return SylaTec.Properties.Resources.SaveError;
                    }
                    else
                    {
                        return ErrorMsg;
                    }
                }
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save Form16D.", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                return "Record not saved.";
            }
        }

        /// <summary>
        /// Deletes the challan's detail rows first, then the master. The master delete runs only if
        /// the detail delete returned 0 or more, so a failing detail delete leaves the master in
        /// place. A successful delete writes a DELETE log entry.
        /// </summary>
        public string Delete(Form16B obj)
        {
            try
            {
                retVal = objTDSChallanEntryDB.DeleteForm16D(obj.sr_no);
                if (retVal >= 0)
                {
                    retVal = objTDSChallanEntryDB.DeleteForm16B(obj);
                }

                if (retVal >= 0)
                {
                    //Save User Log
                    pRemark = "Challan No. " + obj.ChallanNo;
                    AddLog(UserLog.UserLogMode.DELETE, pRemark);

                    return "";
                }
                return SylaTec.Properties.Resources.DeleteError;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete TDS Challan.", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                return "Record not deleted.";
            }
        }

        /// <summary>
        /// Returns every challan master, or null after a logged exception.
        /// </summary>
        public List<Form16B> GetList()
        {
            try
            {
                return objTDSChallanEntryDB.GetList();
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Form16B list.", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                return null;
            }
        }

        /// <summary>
        /// Returns the masters for one financial-year value, or null after a logged exception.
        /// </summary>
        public List<Form16B> GetList(double ForFY)
        {
            try
            {
                return objTDSChallanEntryDB.GetList(ForFY);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Form16B list.", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                return null;
            }
        }

        /// <summary>
        /// Same as the quarter overload called with quarter 0. RunUtility calls it with a year
        /// value built by joining the from and to years.
        /// </summary>
        public List<Form16B> GetList(double ForFY, int CompId)
        {
            List<Form16B> list = null;
            try
            {
                list = objTDSChallanEntryDB.GetList(ForFY, CompId, 0);
                return list;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Form16B list.", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                list = null;
                return null;
            }
        }

        /// <summary>
        /// Filters the masters by year, company and quarter in the DB layer. It returns null on
        /// failure, so callers must handle null as well as an empty list.
        /// </summary>
        public List<Form16B> GetList(double ForFY, int CompId, byte quarter)
        {
            List<Form16B> list = null;
            try
            {
                list = objTDSChallanEntryDB.GetList(ForFY, CompId, quarter);
                return list;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Form16B list.", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                list = null;
                return null;
            }
        }

        /// <summary>
        /// Fetches one master by the integer key given. It returns null when the fetch throws.
        /// </summary>
        public Form16B GetItem(int obj)
        {
            try
            {
                return objTDSChallanEntryDB.GetItem(obj);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Form16B record.", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                return null;
            }
        }

        /// <summary>
        /// Checks the master's fields in a fixed order. The first chain stops at its first failure
        /// and leaves the reason in ErrorMsg. The amount and document checks run only when that
        /// chain passed, and the penalty check runs whatever happened before it.
        /// </summary>
        private bool ValidateDataForm16B(Form16B obj)
        {
            try
            {
                bool isValidData = true;

                AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
                // The quarter check runs only when the DoNotValidateQuarter setting equals "0". A
                // missing setting yields null, which skips the check.
                var ApplyTdsQuarterSetting = objAppSetUpManager.GetItem("TDSChallan", "DoNotValidateQuarter")?.SetupValue;
                // Each InputString failure leaves its text in ErrorMsg, and the field label is
                // placed in front of it.
                if (!Validate.InputString(obj.ChallanNo, ref ErrorMsg, true, false, false, 0, false, false, true, Validate.SpecialChar.NONE))
                {
                    isValidData = false;
                    ErrorMsg = "Challan No." + ErrorMsg;
                }
                else if (obj.DepDate == DateTime.MinValue)
                {
                    isValidData = false;
                    ErrorMsg = "Challan Dep. Date cannot be blank.";
                }
                else if (!Validate.InputString(obj.BSRCode, ref ErrorMsg, true, false, false, 10, false, false, false, Validate.SpecialChar.NONE))
                {
                    isValidData = false;
                    ErrorMsg = "BSR Code" + ErrorMsg;
                }
                else if (obj.dt == DateTime.MinValue)
                {
                    isValidData = false;
                    ErrorMsg = "Tax deduction Date cannot be blank.";
                }
                else if (!Validate.InputString(obj.chqno, ref ErrorMsg, false, false, false, 0, false, false, true, Validate.SpecialChar.NONE))
                {
                    isValidData = false;
                    ErrorMsg = "Cheque/DD No." + ErrorMsg;
                }
                else if (obj.DepDate != DateTime.MinValue && ApplyTdsQuarterSetting == "0")
                {
                    if (obj.quarter == 1 && (obj.DepDate.Month < 4 || obj.DepDate.Month > 6))
                    {
                        isValidData = false;
                    }
                    else if (obj.quarter == 2 && (obj.DepDate.Month < 7 || obj.DepDate.Month > 9))
                    {
                        isValidData = false;
                    }
                    else if (obj.quarter == 3 && (obj.DepDate.Month < 10 || obj.DepDate.Month > 12))
                    {
                        isValidData = false;
                    }
                    else if (obj.quarter == 4 && (obj.DepDate.Month < 1 || obj.DepDate.Month > 3))
                    {
                        isValidData = false;
                    }

                    // For quarter 4, the deposit year must also equal characters 4 to 7 of ForFY,
                    // which is the second of the two years joined in that value. A ForFY shorter
                    // than eight characters throws here, and the catch then returns false.
                    if (obj.quarter == 4 && obj.DepDate.Year.ToString() != obj.ForFY.ToString().Substring(4, 4))
                    {
                        isValidData = false;
                    }
                    // Every quarter failure above reports this one message.
                    if (!isValidData)
                    {
                        ErrorMsg = "Tax deduction Date should be within quarter.";
                    }
                }
                // Penalty challans skip the required TDS amount check, because their money is in
                // interest, others or late fee instead.
                if (isValidData && !Validate.InputDouble(obj.amt, ref ErrorMsg, true, false) && !obj.GenChallanForPenalty)
                {
                    isValidData = false;
                    ErrorMsg = "TDS Rs." + ErrorMsg;
                }
                else if (isValidData && !Validate.InputString(obj.ChallanDoc, ref ErrorMsg, false, false, true, 100, false, false, false, Validate.SpecialChar.NONE))
                {
                    isValidData = false;
                    ErrorMsg = "Challan Doc" + ErrorMsg;
                }

                // Each of the three checks overwrites ErrorMsg. The combined message replaces it
                // only when none of interest, others or late fee passes the required-number check.
                if (obj.GenChallanForPenalty)
                {
                    bool isValidInterest = Validate.InputDouble(obj.Interest, ref ErrorMsg, true, false);
                    bool isValidPenalty = Validate.InputDouble(obj.Others, ref ErrorMsg, true, false);
                    bool isValidLateFileFee = Validate.InputDouble(obj.latefilefee, ref ErrorMsg, true, false);

                    if (!isValidInterest && !isValidPenalty && !isValidLateFileFee)
                    {
                        isValidData = false;
                        ErrorMsg = "At least one of Interest, Others/Penalty, or Late Fee must be entered.";
                    }
                }

                return isValidData;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Validation failed for Form16B master.", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                ErrorMsg = " failed to validate!";
                return false;
            }
        }

        private bool ValidateDataForm16D(Form16D obj)
        {
            try
            {
                bool isValidEmpCode = true;
                bool isValid = isValidEmpCode;
                return isValid;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Validation failed for Form16B master.", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                ErrorMsg = " failed to validate!";
                return false;
            }
        }

        /// <summary>
        /// Builds and saves a user log entry for the Form16b page. Its remark is the page header, a
        /// phrase for ADD, EDIT or DELETE, and the caller's remark.
        /// </summary>
        private bool AddLog(SpinePayCommon.BO.UserLog.UserLogMode pAction, string remark = "")
        {
            UserPageDB objUserPageDB = new UserPageDB(mCompanyCode);
            UserLog objLog = new UserLog();
            objLog.UserId = objSpineUserIdentity.UserId;
            objLog.EntryTime = System.DateTime.Now;
            // The page header doubles as the module id and as the first part of the remark.
            objLog.ModuleId = objUserPageDB.GetPageHeader("Form16b");
            objLog.ActionId = (byte)pAction;
            if (pAction == UserLog.UserLogMode.ADD)
            {
                objLog.Remarks = objLog.ModuleId + " new record added: " + remark;
            }
            else if (pAction == UserLog.UserLogMode.EDIT)
            {
                objLog.Remarks = objLog.ModuleId + " record edited: " + remark;
            }
            else if (pAction == UserLog.UserLogMode.DELETE)
            {
                objLog.Remarks = objLog.ModuleId + " record deleted: " + remark;
            }
            objLog.EntryBy = 1;
            UserLogManager objUserLogManager = new UserLogManager(objSpineUserIdentity);
            // Returns true only when the log manager reports no error text.
            if (objUserLogManager.Save(objLog) == string.Empty)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region spread
        /// <summary>
        /// Shapes the grid: it sets 31 columns, two header rows, spans, hidden and locked columns,
        /// numeric types, paging and a client DataChanged handler. It then removes every row so
        /// that FillSpread starts from an empty sheet.
        /// </summary>
        public void LoadSpread(FarPoint.Mvc.Spread.FpSpread FpSpread1, DraroTro.BO.Tax.TDSChallanEntry objTDSChallanEntry, bool isDetailView)
        {
            FpSpread1.ActiveSheetView.ColumnCount = cTotColumns;
            // Row 0 of the header holds the group titles and the full-height titles. Row 1 shows
            // the Columns[].Label values of the six grouped columns.
            FpSpread1.ActiveSheetView.ColumnHeader.RowCount = 2;

            //Set Header Text
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_YEARLY_TAX_DEDUCTED].Text = "Yearly Total Tax";
            // Spans one header row across three columns, so the yearly and range titles sit above
            // their three sub-labels.
            FpSpread1.ActiveSheetView.ColumnHeaderSpanModel.Add(0, C_YEARLY_TAX_DEDUCTED, 1, 3);
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_RANGE_TAX_DEDUCTED].Text = "Selected Range Tax";
            FpSpread1.ActiveSheetView.ColumnHeaderSpanModel.Add(0, C_RANGE_TAX_DEDUCTED, 1, 3);

            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_EMP_T_CODE].Text = "Code";
            // Spans both header rows over one column for columns that have no sub-label.
            FpSpread1.ActiveSheetView.ColumnHeaderSpanModel.Add(0, C_EMP_T_CODE, 2, 1);

            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_EMP_NAME].Text = "Employee Name";
            FpSpread1.ActiveSheetView.ColumnHeaderSpanModel.Add(0, C_EMP_NAME, 2, 1);

            //Set Sub Header Text
            FpSpread1.ActiveSheetView.Columns[C_YEARLY_TAX_DEDUCTED].Label = "TDS Deducted";
            FpSpread1.ActiveSheetView.Columns[C_YEARLY_TAX_DEPOSITED].Label = "TDS Deposited";
            FpSpread1.ActiveSheetView.Columns[C_YEARLY_TAX_BALANCE].Label = "Balance TDS";
            FpSpread1.ActiveSheetView.Columns[C_RANGE_TAX_DEDUCTED].Label = "TDS Deducted";
            FpSpread1.ActiveSheetView.Columns[C_RANGE_TAX_DEPOSITED].Label = "TDS Deposited";
            FpSpread1.ActiveSheetView.Columns[C_RANGE_TAX_BALANCE].Label = "Balance TDS";

            // Single titles for columns 10 to 29. Their two-row span is added in the loop below.
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_AMT_TO_PAY].Text = "Amt to Pay";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_ADJUST_AMT].Text = "Adjusted Amt";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_ADJUST_TDS].Text = "Adjusted TDS";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_ADJUST_SUCHAGRE].Text = "Adjusted Surchg";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_ADJUST_CESS].Text = "Adjusted Cess";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_TDS].Text = "TDS";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_SURCHARGE].Text = "Surcharge";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_CESS].Text = "Cess";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_HCESS].Text = "High. Cess";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_ACT_TAX_INCOME].Text = "Actual Taxable Income";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_TAX_RATE].Text = "Tax Rate";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_REASON].Text = "Reason";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_SUR_APP].Text = "Sur. App.";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_TAX_INCOME].Text = "Tax Income of Challan";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_PAN_NO].Text = "PAN No.";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_PAN_IS_VALID].Text = "PAN is Valid";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_U_TRANS_NO].Text = "UTN (Unique Transaction No.)";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_FROM_FY].Text = "From Year";
            FpSpread1.ActiveSheetView.ColumnHeader.Cells[0, C_TO_FY].Text = "To Year";

            // Covers C_AMT_TO_PAY through C_TO_FY, including the hidden TAN column, which has no
            // title.
            for (int i = C_AMT_TO_PAY; i <= C_TO_FY; i++)
            {
                FpSpread1.ActiveSheetView.ColumnHeaderSpanModel.Add(0, i, 2, 1);
            }

            //Set Invisible Column
            FpSpread1.ActiveSheetView.Columns[C_EMP_CODE].Visible = false;
            // These columns stay hidden but still hold values. SaveSpread and SpreadCalculations
            // read the employee key, detail key, years and adjusted amounts from them.
            FpSpread1.ActiveSheetView.Columns[C_COL_CODE].Visible = false;
            FpSpread1.ActiveSheetView.Columns[C_ADJUST_TDS].Visible = false;
            FpSpread1.ActiveSheetView.Columns[C_ADJUST_SUCHAGRE].Visible = false;
            FpSpread1.ActiveSheetView.Columns[C_ADJUST_CESS].Visible = false;
            FpSpread1.ActiveSheetView.Columns[C_TAX_RATE].Visible = false;
            FpSpread1.ActiveSheetView.Columns[C_TANID].Visible = false;
            FpSpread1.ActiveSheetView.Columns[C_FROM_FY].Visible = false;
            FpSpread1.ActiveSheetView.Columns[C_TO_FY].Visible = false;
            FpSpread1.ActiveSheetView.Columns[C_FORM16D_SR_NO].Visible = false;

            //Set Number Type
            var dt = SpreadFunctions.DoubleCellType(2);
            // One numeric cell type object is shared by every amount column.
            FpSpread1.ActiveSheetView.Columns[C_YEARLY_TAX_DEDUCTED].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_YEARLY_TAX_DEPOSITED].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_YEARLY_TAX_BALANCE].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_RANGE_TAX_DEDUCTED].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_RANGE_TAX_DEPOSITED].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_RANGE_TAX_BALANCE].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_AMT_TO_PAY].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_ADJUST_AMT].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_ADJUST_TDS].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_ADJUST_SUCHAGRE].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_ADJUST_CESS].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_TDS].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_SURCHARGE].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_CESS].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_HCESS].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_ACT_TAX_INCOME].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_TAX_RATE].CellType = dt;
            FpSpread1.ActiveSheetView.Columns[C_TAX_INCOME].CellType = dt;

            //Set ColumnWidth
            FpSpread1.ActiveSheetView.Columns[C_EMP_T_CODE].Width = 60;
            FpSpread1.ActiveSheetView.Columns[C_EMP_NAME].Width = 250;
            FpSpread1.ActiveSheetView.Columns[C_PAN_NO].Width = 150;
            FpSpread1.ActiveSheetView.Columns[C_REASON].Width = 200;
            FpSpread1.ActiveSheetView.Columns[C_U_TRANS_NO].Width = 250;

            //Set Locked
            FpSpread1.ActiveSheetView.Columns[C_EMP_T_CODE].Locked = true;
            // Locked columns are computed or reference values. In entry mode, users can still edit
            // Amt to Pay, Adjusted Amt, Surcharge, Reason, PAN is Valid and UTN.
            FpSpread1.ActiveSheetView.Columns[C_EMP_NAME].Locked = true;
            FpSpread1.ActiveSheetView.Columns[C_YEARLY_TAX_DEDUCTED].Locked = true;
            FpSpread1.ActiveSheetView.Columns[C_YEARLY_TAX_DEPOSITED].Locked = true;
            FpSpread1.ActiveSheetView.Columns[C_YEARLY_TAX_BALANCE].Locked = true;
            FpSpread1.ActiveSheetView.Columns[C_RANGE_TAX_DEDUCTED].Locked = true;
            FpSpread1.ActiveSheetView.Columns[C_RANGE_TAX_DEPOSITED].Locked = true;
            FpSpread1.ActiveSheetView.Columns[C_RANGE_TAX_BALANCE].Locked = true;
            FpSpread1.ActiveSheetView.Columns[C_TDS].Locked = true;
            FpSpread1.ActiveSheetView.Columns[C_CESS].Locked = true;
            FpSpread1.ActiveSheetView.Columns[C_HCESS].Locked = true;
            FpSpread1.ActiveSheetView.Columns[C_ACT_TAX_INCOME].Locked = true;
            FpSpread1.ActiveSheetView.Columns[C_SUR_APP].Locked = true;
            FpSpread1.ActiveSheetView.Columns[C_PAN_NO].Locked = true;

            // A detail view also locks the editable columns, leaving the grid read-only apart from
            // the hidden ones.
            if (isDetailView)
            {
                FpSpread1.ActiveSheetView.Columns[C_AMT_TO_PAY].Locked = true;
                FpSpread1.ActiveSheetView.Columns[C_ADJUST_AMT].Locked = true;
                FpSpread1.ActiveSheetView.Columns[C_ADJUST_TDS].Locked = true;
                FpSpread1.ActiveSheetView.Columns[C_ADJUST_SUCHAGRE].Locked = true;
                FpSpread1.ActiveSheetView.Columns[C_ADJUST_CESS].Locked = true;
                FpSpread1.ActiveSheetView.Columns[C_SURCHARGE].Locked = true;
                FpSpread1.ActiveSheetView.Columns[C_TAX_RATE].Locked = true;
                FpSpread1.ActiveSheetView.Columns[C_REASON].Locked = true;
                FpSpread1.ActiveSheetView.Columns[C_PAN_IS_VALID].Locked = true;
                FpSpread1.ActiveSheetView.Columns[C_U_TRANS_NO].Locked = true;
            }

            //Set Cell Type
            FpSpread1.ActiveSheetView.Columns[C_PAN_IS_VALID].CellType = SpreadFunctions.Yes_NoComboBoxCellType();

            // Applies the same font size and side margins to all columns and their headers.
            for (int i = 0; i < FpSpread1.ActiveSheetView.Columns.Count; i++)
            {
                FpSpread1.ActiveSheetView.ColumnHeader.Columns[i].Font.Size = 10;
                FpSpread1.ActiveSheetView.Columns[i].Font.Size = 10;
                FpSpread1.ActiveSheetView.Columns[i].Margin = new Inset(3, 0, 3, 0);
            }

            //Set Freeze Column
            FpSpread1.ActiveSheetView.FrozenColumnCount = 4;

            //Set Event
            FpSpread1.Attributes.Add("onDataChanged", "DataChanged(event)");

            //Set Grid Dimension
            FpSpread1.Width = Unit.Percentage(100);
            // With FrozenColumnCount set to 4 just before this, the first four columns stay in
            // place while the grid scrolls. Two of them are hidden, so only the code and name
            // show.
            FpSpread1.Height = 400;

            //Set Pager
            FpSpread1.Pager.Mode = FarPoint.Web.Spread.PagerMode.Both;
            FpSpread1.Pager.Align = HorizontalAlign.Right;
            FpSpread1.Pager.Font.Bold = true;
            FpSpread1.Pager.Position = FarPoint.Web.Spread.PagerPosition.Top;
            FpSpread1.Pager.PageCount = 5;

            FpSpread1.ActiveSheetView.PageSize = 100;
            ////Reset Edit Mode
            FpSpread1.EditModeReplace = true;

            ////Hide Command bar
            FpSpread1.CommandBar.Visible = false;

            ////Hide Row Header
            FpSpread1.ActiveSheetView.RowHeader.Visible = false;

            ////Column visibility
            if (!objTDSChallanEntry.yearlyInfo)
            {
                // When yearly info is off, the yearly group is hidden. FillSpread still fills it,
                // and the total row still sums it.
                FpSpread1.ActiveSheetView.Columns[C_YEARLY_TAX_DEDUCTED].Visible = false;
                FpSpread1.ActiveSheetView.Columns[C_YEARLY_TAX_DEPOSITED].Visible = false;
                FpSpread1.ActiveSheetView.Columns[C_YEARLY_TAX_BALANCE].Visible = false;
            }

            //remove before fetch data
            FpSpread1.ActiveSheetView.Rows.Remove(0, FpSpread1.ActiveSheetView.RowCount);
        }

        /// <summary>
        /// Applies one client edit and recalculates that row. It takes the first changed value at
        /// or beyond C_AMT_TO_PAY and ignores any later changes. If no such value exists,
        /// activeColumnIndex stays 0 and SpreadCalculations does nothing.
        /// </summary>
        public void UpdateFpSread(FarPoint.Mvc.Spread.FpSpread FpSpread1, ArrayList EditedValues, int activeRowIndex)
        {
            int activeColumnIndex = 0;
            for (int m = 0; m <= EditedValues.Count - 1; m++)
            {
                // Comparison is by reference against the grid's Unchanged marker object.
                if (EditedValues[m] != (object)FpSpread.Unchanged)
                {
                    if (m >= C_AMT_TO_PAY)
                    {
                        activeColumnIndex = m;
                        FpSpread1.ActiveSheetView.Cells[activeRowIndex, m].Value = EditedValues[m];
                        break;
                    }
                }
            }

            //Update row value
            SpreadCalculations(FpSpread1, activeRowIndex, activeColumnIndex);
        }

        /// <summary>
        /// Recomputes one row when Amt to Pay or Surcharge is the active column. Amt to Pay is
        /// split into cess, higher cess, surcharge and TDS by the rates in force for the row's
        /// from-year, and Adjusted Amt is split the same way. It also flags the row when Amt to Pay
        /// exceeds the range balance.
        /// </summary>
        public void SpreadCalculations(FarPoint.Mvc.Spread.FpSpread FpSpread1, int activeRowIndex, int activeColumnIndex)
        {
            // Edits to any other column leave the row unchanged.
            if (activeColumnIndex == C_AMT_TO_PAY || activeColumnIndex == C_SURCHARGE)
            {
                // The employee key comes from the hidden column written by FillSpread.
                int emp_code = SpreadFunctions.GetCellValue<int>(FpSpread1, activeRowIndex, C_EMP_CODE);
                double amttopay = SpreadFunctions.GetCellValue<double>(FpSpread1, activeRowIndex, C_AMT_TO_PAY);
                double balTax = SpreadFunctions.GetCellValue<double>(FpSpread1, activeRowIndex, C_RANGE_TAX_BALANCE);

                double cess = 0;
                double surcharge = 0;
                double surchargeRate = 0;
                double cessRate = 0;
                double hcessRate = 0;

                // One employee query runs per recalculation, so FillSpread issues one query per
                // new row it shows.
                objEmployeeDB = new EmployeeDB(mCompanyCode);
                FilterAndFields objFilterAndFields = new FilterAndFields();
                objFilterAndFields.Filters.EmployeeID = Convert.ToString(emp_code);
                objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = "SurchargeRate", TabName = "empinfo" });
                objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = "CessRate", TabName = "empinfo" });
                objFilterAndFields.PageFieldList.Add(new PageField() { FieldName = "HCessRate", TabName = "empinfo" });
                DataTable dtEmpinfo = objEmployeeDB.GetList(objFilterAndFields, 0);
                if (dtEmpinfo != null && dtEmpinfo.Rows.Count > 0)
                {
                    surchargeRate = Conversion.Val(Convert.ToString(dtEmpinfo.Rows[0]["SurchargeRate"]));
                    // A zero or unreadable cess rate falls back to 4. If no employee row is found,
                    // the cess rate is 4 and the higher cess rate is 0.
                    cessRate = Conversion.Val(Convert.ToString(dtEmpinfo.Rows[0]["CessRate"])) == 0 ? 4 : Conversion.Val(Convert.ToString(dtEmpinfo.Rows[0]["CessRate"]));
                    hcessRate = Conversion.Val(Convert.ToString(dtEmpinfo.Rows[0]["HCessRate"]));
                }
                else
                {
                    cessRate = 4;
                    hcessRate = 0;
                }
                // The amount is treated as inclusive of cess. With a cess rate of 4 and a higher
                // cess rate of 0, the divisor is 104, so an Amt to Pay of 10400 gives cess of
                // 10400 × 4 / 104 = 400.
                double TaxRateHundredPercentSum = 100 + cessRate + hcessRate;
                double TaxRateHundredPercentSum2 = 100 + surchargeRate;

                // This back colour is the marker SaveSpread tests. A row left MistyRose makes the
                // whole save roll back.
                if (amttopay > balTax)
                {
                    FpSpread1.ActiveSheetView.Rows[activeRowIndex].BackColor = System.Drawing.Color.MistyRose;
                    FpSpread1.ActiveSheetView.Cells[activeRowIndex, C_AMT_TO_PAY].Note = "Amount cannot be greater than balance.";
                }
                else
                {
                    FpSpread1.ActiveSheetView.Rows[activeRowIndex].ResetBackColor();
                    FpSpread1.ActiveSheetView.Cells[activeRowIndex, C_AMT_TO_PAY].ResetNote();
                }

                // The year comes from the hidden From Year column that FillSpread filled from the
                // entry's fromYear.
                var currFY = SpreadFunctions.GetCellValue<int>(FpSpread1, activeRowIndex, C_FROM_FY);
                // From 2018, the employee's rates apply. From 2007, the fixed 3/103 and 1/103
                // ratios apply, so 10300 gives 300 and 100. Earlier years use 2/102, so 10200
                // gives 200, with higher cess 0.
                if (currFY >= 2018)
                {
                    FpSpread1.ActiveSheetView.Cells[activeRowIndex, C_CESS].Value = CommonFunctions.RoundOff((amttopay * cessRate) / TaxRateHundredPercentSum, 0);
                    FpSpread1.ActiveSheetView.Cells[activeRowIndex, C_HCESS].Value = CommonFunctions.RoundOff((amttopay * hcessRate) / TaxRateHundredPercentSum, 0);
                }
                else if (currFY >= 2007)
                {
                    //cess calc
                    FpSpread1.ActiveSheetView.Cells[activeRowIndex, C_CESS].Value = CommonFunctions.RoundOff((amttopay * 3) / 103, 0);
                    //hcess calc
                    FpSpread1.ActiveSheetView.Cells[activeRowIndex, C_HCESS].Value = CommonFunctions.RoundOff((amttopay * 1) / 103, 0);
                }
                else
                {
                    //cess calc
                    FpSpread1.ActiveSheetView.Cells[activeRowIndex, C_CESS].Value = CommonFunctions.RoundOff((amttopay * 2) / 102, 0);
                    //hcess calc
                    FpSpread1.ActiveSheetView.Cells[activeRowIndex, C_HCESS].Value = 0;
                }

                // Both cess parts are read back from the cells as rounded, so the TDS below uses
                // the same figures the user sees.
                cess += SpreadFunctions.GetCellValue<double>(FpSpread1, activeRowIndex, C_CESS);
                cess += SpreadFunctions.GetCellValue<double>(FpSpread1, activeRowIndex, C_HCESS);

                // Before 2009, and from 2018, surcharge is computed on the amount net of cess. For
                // years 2009 to 2017, the surcharge cell keeps whatever value it already has.
                if (currFY < 2009)
                {
                    //surcharge calc
                    FpSpread1.ActiveSheetView.Cells[activeRowIndex, C_SURCHARGE].Value = CommonFunctions.RoundOff(((amttopay - cess) * surchargeRate) / TaxRateHundredPercentSum2, 0);
                }
                else if (currFY >= 2018)
                {
                    double sur_calc = 0;
                    double CES_VAL = SpreadFunctions.GetCellValue<double>(FpSpread1, activeRowIndex, C_CESS);
                    // When the user edited Surcharge, the edited value is kept. Otherwise, with a
                    // surcharge rate of 10, (10400 − 400) × 10 / 110 ≈ 909 is used.
                    sur_calc = activeColumnIndex == C_SURCHARGE ? SpreadFunctions.GetCellValue<double>(FpSpread1, activeRowIndex, C_SURCHARGE) : ((amttopay - CES_VAL) * surchargeRate) / TaxRateHundredPercentSum2;

                    FpSpread1.ActiveSheetView.Cells[activeRowIndex, C_SURCHARGE].Value = CommonFunctions.RoundOff(sur_calc, 0);
                    // Sur. App. becomes Y when the rounded surcharge is positive and N otherwise.
                    FpSpread1.ActiveSheetView.Cells[activeRowIndex, C_SUR_APP].Value = CommonFunctions.RoundOff(sur_calc, 0) > 0 ? "Y" : "N";
                }

                // TDS is what remains after cess, higher cess and surcharge. In the example above,
                // 10400 − 400 − 909 = 9091.
                surcharge = SpreadFunctions.GetCellValue<double>(FpSpread1, activeRowIndex, C_SURCHARGE);

                //tds calc
                FpSpread1.ActiveSheetView.Cells[activeRowIndex, C_TDS].Value = CommonFunctions.RoundOff(amttopay - cess - surcharge, 0);

                //adjusted tds section
                amttopay = SpreadFunctions.GetCellValue<double>(FpSpread1, activeRowIndex, C_ADJUST_AMT);

                // amttopay now holds Adjusted Amt. From 2018, cess and higher cess are combined
                // into one adjusted cess. Adjusted TDS is the adjusted amount less that cess.
                if (currFY >= 2018)
                {
                    //cess calc
                    FpSpread1.ActiveSheetView.Cells[activeRowIndex, C_ADJUST_CESS].Value = CommonFunctions.RoundOff((amttopay * (cessRate + hcessRate)) / TaxRateHundredPercentSum, 0);
                }
                else if (currFY >= 2007)
                {
                    //cess calc
                    FpSpread1.ActiveSheetView.Cells[activeRowIndex, C_ADJUST_CESS].Value = CommonFunctions.RoundOff((amttopay * 3) / 103, 0);

                }
                else
                {
                    //cess calc
                    FpSpread1.ActiveSheetView.Cells[activeRowIndex, C_ADJUST_CESS].Value = CommonFunctions.RoundOff((amttopay * 2) / 102, 0);
                }

                // The rounded adjusted cess is read back before Adjusted TDS is computed.
                cess = SpreadFunctions.GetCellValue<double>(FpSpread1, activeRowIndex, C_ADJUST_CESS);
                FpSpread1.ActiveSheetView.Cells[activeRowIndex, C_ADJUST_TDS].Value = CommonFunctions.RoundOff(amttopay - cess, 0);
            }
        }

        /// <summary>
        /// Rebuilds the grid for a challan. When sr_no is 0 it shows employees with tax still to
        /// deposit, with Amt to Pay preset and split. When sr_no is positive it shows the challan's
        /// saved detail rows. It adds a formula total row, sets EmpCount and raises the warning
        /// flag when a row has no positive taxable income.
        /// </summary>
        public void FillSpread(FarPoint.Mvc.Spread.FpSpread FpSpread1, DraroTro.BO.Tax.TDSChallanEntry objTDSChallanEntry, Form16B objForm16B, StandardFilters objStandardFilters, bool isDetailView, ref bool isShowTaxIncomeRelatesWarning)
        {
            int emp_code = 0;
            try
            {
                int is25d = 0;

                // LoadSpread runs first, so headers are set and every earlier row is removed.
                LoadSpread(FpSpread1, objTDSChallanEntry, isDetailView);

                int thisMonYear = objForm16B.mnth_year;
                int thatMonYear = objForm16B.tmnth_year;

                // Full financial year, from month 4 of fromYear to month 3 of toYear. The selected
                // range uses the master's own mnth_year and tmnth_year.
                int from_mnth_year = CommonFunctions.MonthYear(objTDSChallanEntry.fromYear, 4);
                int to_mnth_year = CommonFunctions.MonthYear(objTDSChallanEntry.toYear, 3);

                // Saved detail rows for this master, deposited TDS for the whole year and for the
                // range, and taxable income already challaned for the range are each fetched once,
                // before the employee loop.
                List<Form16D> lstForm16D = objTDSChallanEntryDB.GetList16D(objForm16B.sr_no);

                //Previous Paid tax Query
                Dictionary<int, double> dictPrevPaid = objTDSChallanEntryDB.CalculateDepositedTDS(objForm16B.ForFY, 0, 0);

                //This Paid tax Query
                Dictionary<int, double> dictThisPaid = objTDSChallanEntryDB.CalculateDepositedTDS(objForm16B.ForFY, thisMonYear, thatMonYear);

                //Total Tax For The Period
                Dictionary<int, double> dictTotalTaxIncome = objTDSChallanEntryDB.CalculateTotalTaxIncome(thisMonYear, thatMonYear);

                // Next grid row to fill. After the loop it equals the number of data rows.
                int p = 0;
                string TDSAmt_NetPaidQuery = "";
                // The grade's TDS query is refetched only when the grade differs from the previous
                // row's, so consecutive rows of the same grade share one fetch.
                int prevGradeId = 0;

                DataTable dtEmployee = objTDSChallanEntryDB.GetDataSet(objForm16B, objStandardFilters);

                foreach (DataRow dr in dtEmployee.Rows)
                {
                    // Every amount starts at 0 for each employee. In new-challan mode, amt stays 0
                    // until the row is written.
                    double prevYearTax = 0, prevPaidTax = 0, balAmt = 0, thisYearTax = 0, prevDoneTax = 0, TaxDeposited = 0, netPaid = 0;
                    double amt = 0, adj_amt = 0, adjTds = 0, adjSurcharge = 0, adjCess = 0, tds = 0, sur = 0, cess = 0, hcess = 0, taxIncome = 0;
                    string reason = "";
                    string panValidated = "";
                    string transno = "";
                    int sr_no = 0;

                    bool line = false;
                    bool emp = false;

                    emp_code = Convert.ToInt32(dr["emp_code"]);
                    int gradeId = Convert.ToInt32(dr["GradeId"]);
                    if (prevGradeId != gradeId)
                    {
                        TDSAmt_NetPaidQuery = objTDSChallanEntryDB.GetTDSAmt_NetPaidQuery(gradeId);
                        prevGradeId = gradeId;
                    }
                    // An employee whose grade has no TDS query gets no row.
                    if (string.IsNullOrEmpty(TDSAmt_NetPaidQuery))
                    {
                        continue;
                    }
                    // The PAN value is decoded in place, so the filter, the PAN flag and the grid
                    // all see the decoded value.
                    dr["Pan_no_new"] = SylaTec.GlobalFunctions.dCodePwd(Convert.ToString(dr["Pan_no_new"]), 27);

                    // With CurrentEmpWithPAN set, employees whose PAN is blank or PANNOTAVBL are
                    // skipped.
                    if (objForm16B.CurrentEmpWithPAN)
                    {
                        if (string.IsNullOrWhiteSpace(Convert.ToString(dr["Pan_no_new"])) || Convert.ToString(dr["Pan_no_new"]) == "PANNOTAVBL")
                        {
                            continue;
                        }
                    }
                    //Calculation
                    var blankTotalTax = objTDSChallanEntryDB.CalculateTDSAmountAndNetPaidExecution(TDSAmt_NetPaidQuery, from_mnth_year, to_mnth_year, emp_code).AsEnumerable();
                    // The same grade query runs twice: once over the full year, giving yearly
                    // deducted tax, and once over the selected range, giving net paid and range
                    // deducted tax. The tax column is named by the row's col_code.
                    var yearlyTotalTax = objTDSChallanEntryDB.CalculateTDSAmountAndNetPaidExecution(TDSAmt_NetPaidQuery, thisMonYear, thatMonYear, emp_code).AsEnumerable();

                    // Each result is searched for this employee. If the employee is absent, the
                    // value stays 0.
                    DataRow taxDeductedPeriDataRow = blankTotalTax.Where(a => (int)a["emp_code"] == emp_code).FirstOrDefault();
                    if (taxDeductedPeriDataRow != null)
                    {
                        prevYearTax = Conversion.Val(Convert.ToString(taxDeductedPeriDataRow[dr["col_code"].ToString()]));
                    }

                    if (dictPrevPaid != null)
                    {
                        // TryGetValue leaves 0 when the employee has no deposits.
                        dictPrevPaid.TryGetValue(emp_code, out prevPaidTax);
                    }

                    DataRow yearlyTaxDataRow = yearlyTotalTax.Where(a => (int)a["emp_code"] == emp_code).FirstOrDefault();
                    if (yearlyTaxDataRow != null)
                    {
                        netPaid = Conversion.Val(Convert.ToString(yearlyTaxDataRow["NetPaid"]));
                    }

                    // When editing, every figure comes from the saved detail row, and employees
                    // not on this challan are skipped.
                    if (objForm16B.sr_no > 0)
                    {
                        Form16D objForm16D = lstForm16D.Where(a => a.emp_code == emp_code).FirstOrDefault();
                        if (objForm16D != null)
                        {
                            sr_no = objForm16D.Sr_no;
                            amt = objForm16D.Amount_To_Pay;

                            sur = objForm16D.SurCharge;
                            cess = objForm16D.Cess;
                            hcess = objForm16D.HCess;
                            reason = objForm16D.Reason;

                            adjCess = objForm16D.Adjcess;
                            adjTds = objForm16D.Adjamt;
                            adj_amt = objForm16D.Adj_Amount;
                            taxIncome = objForm16D.TaxIncome;

                            panValidated = objForm16D.PanValidated;
                            transno = objForm16D.TransNo;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // A new challan's taxable income is range net paid minus the income
                        // already challaned. For example, 50000 − 20000 = 30000.
                        double totalTaxIncome = 0;
                        if (dictTotalTaxIncome != null)
                        {
                            dictTotalTaxIncome.TryGetValue(emp_code, out totalTaxIncome);
                        }
                        taxIncome = totalTaxIncome;
                        taxIncome = netPaid - taxIncome;
                    }

                    // The balance-filter path applies only to new challans with empWithBalTax set.
                    // Editing always takes the other path.
                    if (objForm16B.sr_no > 0)
                    {
                        emp = false;
                    }
                    else
                    {
                        if (objTDSChallanEntry.empWithBalTax)
                        {
                            emp = true;
                        }
                        else
                        {
                            emp = false;
                        }
                    }


                    if (emp)
                    {
                        // An employee qualifies when the yearly balance is positive or the row
                        // carries an amount. With 12000 deducted and 9000 deposited, the balance
                        // is 3000.
                        if ((prevYearTax - (prevPaidTax - amt) > 0 || amt != 0) || (is25d == 1 && prevYearTax - (prevPaidTax - amt) != 0))
                        {
                            balAmt = prevYearTax - (prevPaidTax - amt);

                            // When editing, this challan's own amount is removed from deposited,
                            // so the balance includes it. If 9000 was deposited and 1500 of it is
                            // this challan, deposited shows 7500 and the balance 4500.
                            prevPaidTax -= amt;

                            if (yearlyTaxDataRow != null)
                            {
                                thisYearTax = Conversion.Val(Convert.ToString(yearlyTaxDataRow[dr["col_code"].ToString()]));
                            }

                            double prevDoneTaxValue = 0;
                            if (dictThisPaid != null)
                            {
                                dictThisPaid.TryGetValue(emp_code, out prevDoneTaxValue);
                            }

                            prevDoneTax = prevDoneTaxValue;

                            // Despite its name, TaxDeposited holds the range balance: range
                            // deducted less range deposited, net of this challan's own amount.
                            TaxDeposited = thisYearTax - (prevDoneTax - amt);
                            prevDoneTax = prevDoneTaxValue - amt;

                            // For edited rows, TDS is the saved amount less its surcharge and cess
                            // parts.
                            tds = amt - sur - cess - hcess;

                            // With no saved flag, the PAN is marked Y when it is present and N
                            // when it is blank or PANNOTAVBL.
                            if (panValidated == "")
                            {
                                if (string.IsNullOrWhiteSpace(Convert.ToString(dr["Pan_no_new"])) || Convert.ToString(dr["Pan_no_new"]) == "PANNOTAVBL")
                                {
                                    panValidated = "N";
                                }
                                else
                                {
                                    panValidated = "Y";
                                }
                            }

                            // With the balance filter, a row shows only when the range balance is
                            // positive, or when yearly info is on and the yearly balance is
                            // positive.
                            if (TaxDeposited > 0)
                            {
                                line = true;
                            }
                            else if (objTDSChallanEntry.yearlyInfo && balAmt > 0)
                            {
                                line = true;
                            }
                        }
                    }
                    else
                    {
                        // Same figures as above, without the qualifying test. The PAN flag
                        // defaults to N instead of being checked.
                        balAmt = prevYearTax - (prevPaidTax - amt);
                        prevPaidTax -= amt;

                        if (yearlyTaxDataRow != null)
                        {
                            thisYearTax = Conversion.Val(Convert.ToString(yearlyTaxDataRow[dr["col_code"].ToString()]));
                        }

                        double prevDoneTaxValue = 0;
                        if (dictThisPaid != null)
                        {
                            dictThisPaid.TryGetValue(emp_code, out prevDoneTaxValue);
                        }

                        prevDoneTax = prevDoneTaxValue;

                        TaxDeposited = thisYearTax - (prevDoneTax - amt);
                        prevDoneTax = prevDoneTaxValue - amt;

                        tds = amt - sur - cess - hcess;

                        if (panValidated == "")
                        {
                            panValidated = "N";
                        }

                        // A new challan reaches this path only when empWithBalTax is off, so the
                        // last test always shows the row. Edited rows always show.
                        if (objForm16B.sr_no == 0)
                        {
                            if (TaxDeposited > 0)
                            {
                                line = true;
                            }
                            else if (objTDSChallanEntry.yearlyInfo && balAmt > 0)
                            {
                                line = true;
                            }
                            else if (!objTDSChallanEntry.empWithBalTax)
                            {
                                line = true;
                            }
                        }
                        else
                        {
                            line = true;
                        }
                    }

                    if (line)
                    {
                        // Each row is inserted at index p, after the rows already written.
                        FpSpread1.ActiveSheetView.Rows.Add(p, 1);
                        FpSpread1.ActiveSheetView.Cells[p, C_FROM_FY].Value = objTDSChallanEntry.fromYear;
                        FpSpread1.ActiveSheetView.Cells[p, C_TO_FY].Value = objTDSChallanEntry.toYear;
                        FpSpread1.ActiveSheetView.Cells[p, C_FORM16D_SR_NO].Value = sr_no;
                        FpSpread1.ActiveSheetView.Cells[p, C_EMP_CODE].Value = emp_code;
                        FpSpread1.ActiveSheetView.Cells[p, C_COL_CODE].Value = Convert.ToString(dr["col_code"]);
                        FpSpread1.ActiveSheetView.Cells[p, C_EMP_T_CODE].Value = Convert.ToString(dr["emp_t_code"]);
                        FpSpread1.ActiveSheetView.Cells[p, C_EMP_NAME].Value = Convert.ToString(dr["emp_name"]);
                        FpSpread1.ActiveSheetView.Cells[p, C_YEARLY_TAX_DEDUCTED].Value = CommonFunctions.RoundOff(prevYearTax, 0);
                        FpSpread1.ActiveSheetView.Cells[p, C_YEARLY_TAX_DEPOSITED].Value = CommonFunctions.RoundOff(prevPaidTax, 0);
                        FpSpread1.ActiveSheetView.Cells[p, C_YEARLY_TAX_BALANCE].Value = CommonFunctions.RoundOff(balAmt, 0);
                        FpSpread1.ActiveSheetView.Cells[p, C_RANGE_TAX_DEDUCTED].Value = CommonFunctions.RoundOff(thisYearTax, 0);
                        FpSpread1.ActiveSheetView.Cells[p, C_RANGE_TAX_DEPOSITED].Value = CommonFunctions.RoundOff(prevDoneTax, 0);
                        FpSpread1.ActiveSheetView.Cells[p, C_RANGE_TAX_BALANCE].Value = CommonFunctions.RoundOff(TaxDeposited, 0);

                        // A new challan's Amt to Pay defaults to the range balance.
                        // SpreadCalculations then splits it and flags the row if it exceeds the
                        // balance.
                        if (objForm16B.sr_no == 0)
                        {
                            amt = thisYearTax - prevDoneTax;

                            FpSpread1.ActiveSheetView.Cells[p, C_AMT_TO_PAY].Value = CommonFunctions.RoundOff(amt, 0);
                            SpreadCalculations(FpSpread1, p, C_AMT_TO_PAY);
                        }
                        else
                        {
                            // Edited rows show the saved parts as stored, without recalculation.
                            FpSpread1.ActiveSheetView.Cells[p, C_AMT_TO_PAY].Value = CommonFunctions.RoundOff(amt, 0);
                            FpSpread1.ActiveSheetView.Cells[p, C_ADJUST_AMT].Value = CommonFunctions.RoundOff(adj_amt, 0);
                            FpSpread1.ActiveSheetView.Cells[p, C_ADJUST_TDS].Value = CommonFunctions.RoundOff(adjTds, 0);
                            FpSpread1.ActiveSheetView.Cells[p, C_ADJUST_SUCHAGRE].Value = CommonFunctions.RoundOff(adjSurcharge, 0);
                            FpSpread1.ActiveSheetView.Cells[p, C_ADJUST_CESS].Value = CommonFunctions.RoundOff(adjCess, 0);
                            FpSpread1.ActiveSheetView.Cells[p, C_TDS].Value = CommonFunctions.RoundOff(tds, 0);
                            FpSpread1.ActiveSheetView.Cells[p, C_SURCHARGE].Value = CommonFunctions.RoundOff(sur, 0);
                            FpSpread1.ActiveSheetView.Cells[p, C_CESS].Value = CommonFunctions.RoundOff(cess, 0);
                            FpSpread1.ActiveSheetView.Cells[p, C_HCESS].Value = CommonFunctions.RoundOff(hcess, 0);
                        }
                        // Actual taxable income is the range net paid, in both modes.
                        FpSpread1.ActiveSheetView.Cells[p, C_ACT_TAX_INCOME].Value = CommonFunctions.RoundOff(netPaid, 0);
                        FpSpread1.ActiveSheetView.Cells[p, C_REASON].Value = reason;
                        FpSpread1.ActiveSheetView.Cells[p, C_SUR_APP].Value = Convert.ToString(dr["surchargeapp"]);
                        FpSpread1.ActiveSheetView.Cells[p, C_TAX_INCOME].Value = CommonFunctions.RoundOff(taxIncome, 0);
                        FpSpread1.ActiveSheetView.Cells[p, C_PAN_NO].Value = Convert.ToString(dr["Pan_no_new"]);
                        FpSpread1.ActiveSheetView.Cells[p, C_PAN_IS_VALID].Value = panValidated;
                        FpSpread1.ActiveSheetView.Cells[p, C_U_TRANS_NO].Value = transno;
                        p++;

                        // The warning is set once, for the first row with non-positive taxable
                        // income whose amounts add up to more than zero. SaveSpread would skip
                        // such a row.
                        if (!isShowTaxIncomeRelatesWarning && taxIncome <= 0 && (netPaid + hcess + cess + sur + tds + adjCess + adjSurcharge + adjTds + adj_amt + amt) > 0)
                        {
                            isShowTaxIncomeRelatesWarning = true;
                        }
                    }
                }

                //create total row
                if (FpSpread1.ActiveSheetView.Rows.Count > 0)
                {
                    // The total row goes after the data rows, with Grand Total in column 3, the
                    // name column.
                    int this_rownum = FpSpread1.ActiveSheetView.RowCount;
                    string Taxsum = "";

                    FpSpread1.ActiveSheetView.Rows.Add(this_rownum, 1);
                    FpSpread1.ActiveSheetView.Cells[this_rownum, 3].Value = "Grand Total";

                    // Each listed column gets a SUM formula instead of a computed value, so edits
                    // to the cells above are reflected in the total.
                    List<int> colsToBeSummed = new List<int>() { C_YEARLY_TAX_DEDUCTED, C_YEARLY_TAX_DEPOSITED, C_YEARLY_TAX_BALANCE, C_RANGE_TAX_DEDUCTED, C_RANGE_TAX_DEPOSITED, C_RANGE_TAX_BALANCE, C_AMT_TO_PAY, C_ADJUST_AMT, C_ADJUST_TDS, C_ADJUST_SUCHAGRE, C_ADJUST_CESS, C_TDS, C_SURCHARGE, C_CESS, C_HCESS, C_ACT_TAX_INCOME, C_TAX_INCOME };

                    foreach (int x in colsToBeSummed)
                    {
                        // The index becomes a spreadsheet letter. For example, 4 gives E and 30
                        // gives AE.
                        string colName = GetColumnLetter(x);
                        int colIndex = ColumnLetterToIndex(colName);

                        DefaultSheetDataModel spreadsheetDataModel = (DefaultSheetDataModel)FpSpread1.Sheets[0].DataModel;

                        // RowCount already counts the total row, so RowCount − 1 is the last data
                        // row in one-based numbering. With 3 data rows the formula is SUM(E1:E3).
                        Taxsum = string.Format("SUM({0}1:{1}{2})", colName, colName, FpSpread1.ActiveSheetView.RowCount - 1);

                        spreadsheetDataModel.SetFormula(this_rownum, x, Taxsum);
                    }
                    // The total row is locked, and it has no employee key, so SaveSpread passes
                    // over it.
                    FpSpread1.ActiveSheetView.Rows[this_rownum].Locked = true;
                }

                // EmpCount counts data rows only, without the total row.
                objTDSChallanEntry.EmpCount = p;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                // On an exception the grid keeps whatever rows were already added, and no total
                // row is created.
                ExceptionHandler.ExceptionLog("Cannot Fill Spread.", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
            }
        }

        /// <summary>
        /// Converts a zero-based index to letters as in spreadsheet column names. For 26, dividend
        /// 27 gives modulo 0, which is A, then dividend 1 gives A, so the result is AA.
        /// </summary>
        public string GetColumnLetter(int columnIndex)
        {
            int dividend = columnIndex + 1;
            string columnLetter = string.Empty;

            while (dividend > 0)
            {
                int modulo = (dividend - 1) % 26;
                columnLetter = ((char)(modulo + 65)).ToString() + columnLetter;
                dividend = (dividend - modulo) / 26;
            }

            return columnLetter;
        }

        /// <summary>
        /// Inverse of GetColumnLetter for upper-case letters. AE gives 1, then 1 × 26 + 5 = 31,
        /// minus 1, so 30.
        /// </summary>
        private int ColumnLetterToIndex(string columnLetter)
        {
            int sum = 0;
            for (int i = 0; i < columnLetter.Length; i++)
            {
                sum *= 26;
                sum += ((int)columnLetter[i] - 65) + 1;
            }
            return sum - 1;
        }

        /// <summary>
        /// Returns salary months between fromYear and toYear, keeping only those whose mnth_year
        /// lies strictly between the values for month 3 of fromYear and month 4 of toYear, in
        /// ascending order.
        /// </summary>
        public List<SalaryMonth> GetRangeMonth(int fromYear, int toYear)
        {
            SalaryMonthManager salaryMonthManager = new SalaryMonthManager(objSpineUserIdentity);
            List<SalaryMonth> list = salaryMonthManager.GetList(fromYear, toYear);
            int mnth_year = CommonFunctions.MonthYear(fromYear, 3);
            int tmnth_year = CommonFunctions.MonthYear(toYear, 4);
            list = list.Where(a => a.mnth_year > mnth_year && a.mnth_year < tmnth_year).ToList();
            return list.OrderBy(a => a.mnth_year).ToList();
        }

        /// <summary>
        /// Saves a master and its grid rows in one transaction. It returns an empty string on
        /// success, otherwise the first error message found, after rolling back.
        /// </summary>
        public string SaveSpread(FarPoint.Mvc.Spread.FpSpread FpSpread1, Form16B objForm16B, bool empWithBalTax)
        {
            try
            {
                // An existing challan with no TDS amount is treated as a penalty challan.
                if (objForm16B.sr_no > 0 && objForm16B.amt == 0)
                {
                    objForm16B.GenChallanForPenalty = true;
                }
                // Without an amount and without penalty mode, nothing is saved and the zero-amount
                // message is returned.
                if (objForm16B.amt > 0 || objForm16B.GenChallanForPenalty)
                {
                    bool flag = true;
                    // The master and detail saves below run between BeginTransForm16B and the
                    // commit or rollback that follows.
                    objTDSChallanEntryDB.BeginTransForm16B();
                    ErrorMsg = SaveForm16B(objForm16B);
                    // Penalty challans carry no employee rows, so the grid is ignored.
                    if (objForm16B.GenChallanForPenalty)
                    {
                        FpSpread1 = null;
                    }
                    // Detail rows are written only when the master saved cleanly and sr_no is
                    // positive after SaveForm16B, so each row can carry the master's key.
                    if (objForm16B.sr_no > 0 && ErrorMsg == string.Empty && FpSpread1 != null)
                    {

                        Form16D formOBj = null;


                        for (int i = 0; i < FpSpread1.ActiveSheetView.RowCount; i++)
                        {
                            // A MistyRose row, whose Amt to Pay exceeds its balance, fails the
                            // whole save. The loop still continues, so the last such row names the
                            // employee in the message.
                            if (FpSpread1.ActiveSheetView.Rows[i].BackColor != System.Drawing.Color.MistyRose)
                            {
                                // A row is saved only when its challan taxable income is positive.
                                // When the balance-tax filter is on, Amt to Pay must also be
                                // positive. The grand total row also passes through this loop but
                                // is skipped, as it has no employee code.
                                if (SpreadFunctions.GetCellValue<int>(FpSpread1, i, C_EMP_CODE) > 0 && SpreadFunctions.GetCellValue<double>(FpSpread1, i, C_TAX_INCOME) > 0 && ((SpreadFunctions.GetCellValue<double>(FpSpread1, i, C_AMT_TO_PAY) > 0 & empWithBalTax) || !empWithBalTax))
                                {
                                    // The detail key is 0 for new rows and the saved key for
                                    // edited ones.
                                    formOBj = new Form16D();
                                    formOBj.form16b_sr_no = objForm16B.sr_no;
                                    formOBj.Sr_no = SpreadFunctions.GetCellValue<int>(FpSpread1, i, C_FORM16D_SR_NO);
                                    formOBj.emp_code = SpreadFunctions.GetCellValue<int>(FpSpread1, i, C_EMP_CODE);
                                    // The detail's Amt holds the TDS column, the part left after
                                    // cess and surcharge, not Amt to Pay.
                                    formOBj.Amt = SpreadFunctions.GetCellValue<double>(FpSpread1, i, C_TDS);
                                    formOBj.SurCharge = SpreadFunctions.GetCellValue<double>(FpSpread1, i, C_SURCHARGE);
                                    formOBj.Cess = SpreadFunctions.GetCellValue<double>(FpSpread1, i, C_CESS);
                                    formOBj.TaxIncome = SpreadFunctions.GetCellValue<double>(FpSpread1, i, C_TAX_INCOME);
                                    formOBj.TaxRate = SpreadFunctions.GetCellValue<double>(FpSpread1, i, C_TAX_RATE);
                                    formOBj.Reason = SpreadFunctions.GetCellValue<string>(FpSpread1, i, C_REASON);
                                    formOBj.Adjamt = SpreadFunctions.GetCellValue<double>(FpSpread1, i, C_ADJUST_AMT);
                                    formOBj.Adjcess = SpreadFunctions.GetCellValue<double>(FpSpread1, i, C_ADJUST_CESS);
                                    formOBj.HCess = SpreadFunctions.GetCellValue<double>(FpSpread1, i, C_HCESS);
                                    formOBj.TransNo = SpreadFunctions.GetCellValue<string>(FpSpread1, i, C_U_TRANS_NO);
                                    formOBj.PanValidated = SpreadFunctions.GetCellValue<string>(FpSpread1, i, C_PAN_IS_VALID);
                                    // The first failing row stops the loop and forces a rollback.
                                    ErrorMsg = SaveForm16D(formOBj);
                                    if (ErrorMsg != string.Empty)
                                    {
                                        flag = false;
                                        break;
                                    }
                                }
                                else if (SpreadFunctions.GetCellValue<int>(FpSpread1, i, C_FORM16D_SR_NO) > 0 && SpreadFunctions.GetCellValue<double>(FpSpread1, i, C_TAX_INCOME) <= 0)
                                {
                                    // An already-saved row whose taxable income is now zero or
                                    // negative is deleted instead of saved.
                                    DeleteForm16DBySrNo(SpreadFunctions.GetCellValue<int>(FpSpread1, i, C_FORM16D_SR_NO));
                                }
                            }
                            else
                            {
                                ErrorMsg = "Amount To Pay cannot be greater than Balance TDS for Emp. Code: " + SpreadFunctions.GetCellValue<string>(FpSpread1, i, C_EMP_T_CODE);
                                flag = false;
                            }
                        }
                    }
                    // Commits only when no row failed. Otherwise it rolls back, falling back to
                    // the resource save error if no message was set.
                    if (flag)
                    {
                        objTDSChallanEntryDB.CommitTransForm16B();
                    }
                    else
                    {
                        if (ErrorMsg == string.Empty) ErrorMsg = SylaTec.Properties.Resources.SaveError;
                        objTDSChallanEntryDB.RollBackTransForm16B();
                    }
                }
                else
                {
                    ErrorMsg = "Cannot save as TDS amount less than or equal to zero.";
                }

                return ErrorMsg;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Failed to Save TDS Challan.", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                return "Cannot save TDS Challan.";
            }
        }

        #endregion

        #region NET Salary

        /// <summary>
        /// Fetches an employee's TDS amount and adjustment values for the given columns and year
        /// span. It returns null after a logged exception.
        /// </summary>
        public List<TDSAdjustment> GetTdsAdjList(string emp_code, string TDSAdjCol, string FromFy, string ToFy, string tdscol_code)
        {

            try
            {
                List<TDSAdjustment> list = objTDSChallanEntryDB.GetTdsAdjList(emp_code, TDSAdjCol, FromFy, ToFy, tdscol_code);
                return list;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("can not fetch Tds Adjustment List", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                return null;
            }
        }

        /// <summary>
        /// Writes each month's edited TDS amount and adjustment to the salary structure, logs the
        /// change, and recomputes net salary and net paid. It stops at the first negative result.
        /// </summary>
        public string Save(List<TDSAdjustment> lstTDSAdjustment, string emp_code, string emp_name, string tdscol_code, string TDSAdjCol, string FromFy, string ToFy)
        {
            try
            {
                // This local shadows the field. It starts at −1, so failed validation or an empty
                // list returns an error.
                int retVal = -1;
                string module = "";

                SalaryProcessDB objDB = new SalaryProcessDB(mCompanyCode);
                AppSetUpDB objAppSetUpDB = new AppSetUpDB(mCompanyCode);
                Dictionary<string, object> values = new Dictionary<string, object>();

                // The rounding setting is passed on to both net recomputations.
                byte roundNetSalary = Convert.ToByte(objAppSetUpDB.GetItem("Process", "RoundNetSalary")?.SetupValue);

                // The original values are read before any write, and lstOrg[i] is paired with
                // lstTDSAdjustment[i] for the log. Both lists must list the months in the same
                // order.
                List<TDSAdjustment> lstOrg = GetTdsAdjList(emp_code, TDSAdjCol, FromFy, ToFy, tdscol_code);
                SalaryStructureDB objSalaryStructureDB = new SalaryStructureDB(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Attendance, objSpineUserIdentity);
                SalaryStructureDB objSalaryStructureDB2 = new SalaryStructureDB(DraroTro.BO.Salary.SalaryStructure.SalaryPayType.Supplementary, objSpineUserIdentity);


                if (ValidateData(lstTDSAdjustment))
                {
                    for (int i = 0; i < lstTDSAdjustment.Count; i++)
                    {
                        values.Clear();
                        // The dictionary keys are the column codes passed in, mapped to the new
                        // values.
                        values.Add(tdscol_code, lstTDSAdjustment[i].TDSAmt);
                        values.Add(TDSAdjCol, lstTDSAdjustment[i].TDSAdj);

                        // P rows go to the attendance structure under module atten. S and A rows
                        // go to the supplementary structure with their type and batch.
                        if (lstTDSAdjustment[i].SupType == "P")
                        {
                            module = "atten";
                            retVal = objSalaryStructureDB.Save(values, lstTDSAdjustment[i].mnth_year, Convert.ToInt32(emp_code), "", lstTDSAdjustment[i].BatchId);
                        }
                        else if (lstTDSAdjustment[i].SupType == "S")
                        {
                            module = "suplimen";
                            retVal = objSalaryStructureDB2.Save(values, lstTDSAdjustment[i].mnth_year, Convert.ToInt32(emp_code), lstTDSAdjustment[i].SupType, lstTDSAdjustment[i].BatchId);
                        }
                        else if (lstTDSAdjustment[i].SupType == "A")
                        {
                            module = "suplimen";
                            retVal = objSalaryStructureDB2.Save(values, lstTDSAdjustment[i].mnth_year, Convert.ToInt32(emp_code), lstTDSAdjustment[i].SupType, lstTDSAdjustment[i].BatchId);
                        }
                        if (retVal < 0)
                        {
                            break;
                        }
                        lstTDSAdjustment[i].emp_name = emp_name;
                        // Logging happens after the structure save and before the net
                        // recomputations.
                        SaveLog(lstOrg[i], lstTDSAdjustment[i], MODULENAME);

                        // Net salary is recomputed before net paid, which is updated for the same
                        // month, batch and type.
                        retVal = objDB.UpdateNetSalary(lstTDSAdjustment[i].mnth_year, Convert.ToInt32(emp_code), roundNetSalary, module, lstTDSAdjustment[i].SupType, lstTDSAdjustment[i].BatchId);
                        if (retVal < 0)
                        {
                            break;
                        }
                        retVal = objDB.UpdateNetPaid(lstTDSAdjustment[i].mnth_year, Convert.ToInt32(emp_code), lstTDSAdjustment[i].GradeId, roundNetSalary, module, lstTDSAdjustment[i].SupType, lstTDSAdjustment[i].BatchId, "");
                        if (retVal < 0)
                        {
                            break;
                        }
                    }
                }
                if (retVal >= 0)
                {
                    return "";
                }
                else
                {
                    if (ErrorMsg == string.Empty) return SylaTec.Properties.Resources.SaveError;
                    else return ErrorMsg;
                }
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not Save Tds Adjustment detail", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        /// <summary>
        /// Checks each month in order and stops at the first failure. The message starts with the
        /// month name. An empty list passes.
        /// </summary>
        public bool ValidateData(List<TDSAdjustment> lstTDSAdjustment)
        {
            try
            {
                bool retVal = true;

                foreach (TDSAdjustment item in lstTDSAdjustment)
                {
                    if (!Validate.InputDouble(item.TDSAmt, ref ErrorMsg, isRequired: false))
                    {
                        ErrorMsg = item.Month + ErrorMsg;
                        retVal = false;
                    }
                    else if (!Validate.InputDouble(item.TDSAdj, ref ErrorMsg, isRequired: false))
                    {
                        ErrorMsg = item.Month + ErrorMsg;
                        retVal = false;
                    }
                    else if (item.RunningTotal != item.OrgTotal)
                    {
                        ErrorMsg = item.Month + " Running Total and Org.Total should be same";
                        retVal = false;
                    }
                    if (!retVal) break;
                }
                return retVal;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Validation failed for TDS Adjustment Entry.", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                ErrorMsg = " failed to validate!";
                return false;
            }
        }

        /// <summary>
        /// Writes one EDIT log entry for a month whose TDS amount or adjustment changed. It does
        /// nothing when either object is null.
        /// </summary>
        private void SaveLog(TDSAdjustment oldobj, TDSAdjustment objTDSAdjustment, string forModule)
        {
            if (objTDSAdjustment != null && oldobj != null)
            {
                bool val = true;

                UserLog objUserLog = null;
                string str = string.Empty;

                UserLogManager objUserLogManager = new UserLogManager(objSpineUserIdentity);

                // Unchanged values suppress the log entry, although the entry is still built.
                if (oldobj.TDSAmt.Equals(objTDSAdjustment.TDSAmt) && oldobj.TDSAdj.Equals(objTDSAdjustment.TDSAdj))
                {
                    val = false;
                }

                objUserLog = new UserLog();
                objUserLog.UserId = objSpineUserIdentity.UserId;
                objUserLog.EntryTime = System.DateTime.Now;
                objUserLog.ModuleId = forModule;
                objUserLog.ActionId = (byte)UserLog.UserLogMode.EDIT;

                if (objTDSAdjustment.SupType == "S")
                {
                    str = "- Supp";
                }
                else if (objTDSAdjustment.SupType == "A")
                {
                    str = "- Arr";
                }
                // The remark is name, grade, paid-in month, a - Supp or - Arr suffix for S or A
                // rows, and both old-to-new changes.
                objUserLog.Remarks = objTDSAdjustment.emp_name + " (" + objTDSAdjustment.Grade + ") " + CommonFunctions.GetMonthYearName(objTDSAdjustment.paidin, "MMM") + str +
                                     string.Format(" TDS Amt. {0} to {1}", oldobj.TDSAmt, objTDSAdjustment.TDSAmt) + " and" +
                                     string.Format(" TDS Adj. {0} to {1}", oldobj.TDSAdj, objTDSAdjustment.TDSAdj);

                if (val)
                {
                    objUserLogManager.Save(objUserLog);
                }
            }
        }
        #endregion

        #region Form16D

        /// <summary>
        /// Fetches the detail rows for several masters at once. It returns null after a logged
        /// exception.
        /// </summary>
        public List<Form16D> GetList16D(List<int> lstSr_No)
        {
            try
            {
                return objTDSChallanEntryDB.GetList16D(lstSr_No);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Form16D list.", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                return null;
            }
        }

        /// <summary>
        /// Deletes one detail row by its key. It returns −1 when the call throws.
        /// </summary>
        public int DeleteForm16DBySrNo(int srNo)
        {
            try
            {
                return objTDSChallanEntryDB.DeleteForm16DBySrNo(srNo);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete Form16D.", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                return -1;
            }
        }
        #endregion

        #region Utility
        /// <summary>
        /// Raises the taxable income on each employee's latest challan detail by the income not yet
        /// challaned. Results are written to logMsg, together with lists of employees skipped or
        /// not updated. It returns true unless an exception is caught, and logMsg is set only when
        /// matching employees exist.
        /// </summary>
        public bool RunUtility(StandardFilters objStdFilter, int fromMnthYear, int toMnthYear, string compareWith, bool isUpdateInMarch, ref string logMsg)
        {
            try
            {
                bool isSuccess = true;

                EmployeeReportWriterDB objEmployeeReportWriterDB = new EmployeeReportWriterDB(mCompanyCode, objSpineUserIdentity);
                Form16Manager objForm16Manager = new Form16Manager(objSpineUserIdentity);
                PreviousJobSalaryDB objPreviousJobSalaryDB = new PreviousJobSalaryDB(mCompanyCode, objSpineUserIdentity);
                UserLogManager objUserLogManager = new UserLogManager(objSpineUserIdentity);

                var employeeSb = new StringBuilder();

                AppSetUpManager objAppSetUpManager = new AppSetUpManager(objSpineUserIdentity);
                // When this setting is "1", previous-job basic, allowance, HRA and DA are also
                // deducted.
                string prevJob = objAppSetUpManager.GetItem("Form16", "PrevJob")?.SetupValue;


                FilterAndFields objFilterAndFields = new FilterAndFields();
                objFilterAndFields.Filters = objStdFilter;
                objFilterAndFields.PageFieldList.Add(new PageField() { TabName = "empinfo", FieldName = "emp_code", FieldCaption = "emp_code" });
                objFilterAndFields.PageFieldList.Add(new PageField() { TabName = "empinfo", FieldName = "emp_t_code", FieldCaption = "emp_t_code" });
                objFilterAndFields.PageFieldList.Add(new PageField() { TabName = "empinfo", FieldName = "emp_name", FieldCaption = "emp_name" });
                objFilterAndFields.ExtraFilterCondition = new ExtraFilterCondition();
                // Keeps employees whose leaving date is on or after the first day of the from
                // month.
                objFilterAndFields.ExtraFilterCondition.FilterCondition = " AND empinfo.do_left >= '" + CommonFunctions.GetStartDateOfMonth(fromMnthYear).ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) + "' ";
                DataTable dtEmp = objEmployeeReportWriterDB.GetDataForReport(objFilterAndFields);
                if (dtEmp != null && dtEmp.Rows.Count > 0)
                {
                    List<Form16> lstForm16 = objForm16Manager.GetList(objStdFilter, CommonFunctions.GetStartDateOfMonth(fromMnthYear), CommonFunctions.GetLastDateOfMonth(toMnthYear));
                    // The year value joins the two years as digits, the same form ForFY uses in
                    // the quarter validation.
                    int year = Convert.ToInt32(CommonFunctions.GetYearFromMnthYear(fromMnthYear).ToString() + CommonFunctions.GetYearFromMnthYear(toMnthYear).ToString());
                    List<Form16B> lstForm16B = GetList(year, Convert.ToInt32(objStdFilter.CompId));
                    List<PreviousJobSalary> lstPreviousJob = objPreviousJobSalaryDB.GetList();
                    List<Form16D> lstForm16D = new List<Form16D>();
                    List<Form16D> lstForm16DFinal = new List<Form16D>();
                    Form16D form16d = null;
                    DataTable dtdata = new DataTable();

                    List<DataRow> lstRemoveData = new List<DataRow>();
                    if (lstForm16B != null && lstForm16B.Count > 0)
                    {
                        lstForm16D = GetList16D(lstForm16B.Select(x => x.sr_no).ToList());
                    }

                    //employees whose form16 is not generated
                    if (lstForm16 != null && lstForm16.Count > 0)
                    {
                        // Employees without a Form16 in the range go to the not-generated list,
                        // and only those with one stay for updating.
                        lstRemoveData = dtEmp.AsEnumerable().Where(x => !lstForm16.Any(y => y.emp_code.ToString() == Convert.ToString(x["emp_code"]))).ToList();
                        if (lstRemoveData != null && lstRemoveData.Count > 0)
                        {
                            dtdata = lstRemoveData.CopyToDataTable();
                        }
                        //emp that going to update
                        lstRemoveData = dtEmp.AsEnumerable().Where(x => lstForm16.Any(y => y.emp_code.ToString() == Convert.ToString(x["emp_code"]))).ToList();
                        if (lstRemoveData != null && lstRemoveData.Count > 0)
                        {
                            dtEmp = lstRemoveData.CopyToDataTable();
                        }
                    }
                    else
                    {
                        // With no Form16 at all, every employee is listed as not generated and
                        // none is updated.
                        dtdata = dtEmp;
                        dtEmp = new DataTable();
                    }

                    // Only employees with at least one challan detail remain. With no details,
                    // nothing is updated.
                    if (lstForm16D != null && lstForm16D.Count > 0)
                    {
                        lstRemoveData = dtEmp.AsEnumerable().Where(x => lstForm16D.Any(y => y.emp_code.ToString() == Convert.ToString(x["emp_code"]))).ToList();
                        if (lstRemoveData != null && lstRemoveData.Count > 0)
                        {
                            dtEmp = lstRemoveData.CopyToDataTable();
                        }
                        else
                        {
                            dtEmp = new DataTable();
                        }
                    }
                    else
                    {
                        dtEmp = new DataTable();
                    }

                    // Previous-job rows are narrowed to the remaining employees and to the same
                    // from and to years.
                    if (lstPreviousJob != null && lstPreviousJob.Count > 0 && dtEmp != null && dtEmp.Rows.Count > 0)
                    {
                        lstPreviousJob = lstPreviousJob.Where(x => dtEmp.AsEnumerable().Any(y => Convert.ToString(y["emp_code"]) == x.objEmployee.emp_code.ToString()) && x.FromFy == CommonFunctions.GetYearFromMnthYear(fromMnthYear) && x.ToFy == CommonFunctions.GetYearFromMnthYear(toMnthYear)).ToList();
                    }

                    if (dtdata != null && dtdata.Rows.Count > 0)
                    {
                        employeeSb.Append("List of Employees whose  Form16 is not generated are Follows").Append("\n");
                        foreach (DataRow dr in dtdata.Rows)
                        {
                            employeeSb.Append($"{dr["emp_t_code"]} - {dr["emp_name"]}").Append("\n");
                        }
                        employeeSb.AppendLine();
                    }

                    double newTaxIncome = 0;
                    double oldChallanTax = 0;
                    double prevPF = 0;

                    double? profTax = 0;
                    double? Totalpf = 0;

                    // The compared income is gross_sal by default, or TotalIncome when compareWith
                    // is "1".
                    string salaryCol = "gross_sal";
                    if (compareWith == "1") salaryCol = "TotalIncome";
                    int sr_no = 0;

                    bool isShowEmployees = true;
                    

                    int emp_code = 0;

                    if (dtEmp != null && dtEmp.Rows.Count > 0)
                    {
                        isShowEmployees = true;
                        foreach (DataRow dr in dtEmp.Rows)
                        {
                            newTaxIncome = 0;
                            oldChallanTax = 0;
                            profTax = 0;
                            Totalpf = 0;
                            prevPF = 0;
                            sr_no = 0;
                            emp_code = Convert.ToInt32(dr["emp_code"]);
                            form16d = null;
                            // The income column is read by reflection, so salaryCol must match a
                            // Form16 property name. A missing property sums as 0.
                            newTaxIncome = Convert.ToDouble(lstForm16?.Where(x => x.emp_code == emp_code).Sum(e => Convert.ToDouble(e.GetType()?.GetProperty(salaryCol)?.GetValue(e))));
                            // Taxable income already placed on this employee's challan details.
                            oldChallanTax = Convert.ToDouble(lstForm16D?.Where(x => x.emp_code == emp_code).Sum(x => x.TaxIncome));

                            // With compareWith "1", professional tax and PF from previous jobs,
                            // and each Form16's PrevSal, are also deducted.
                            if (compareWith == "1")
                            {
                                profTax = lstPreviousJob?.Where(x => x.objEmployee.emp_code == emp_code).Sum(x => x.ProfTax);
                                Totalpf = lstPreviousJob?.Where(x => x.objEmployee.emp_code == emp_code).Sum(x => x.TotalPF);
                                prevPF = Convert.ToDouble(lstForm16?.Where(x => x.emp_code == emp_code).Sum(e => Convert.ToDouble(e.PrevSal)));
                            }
                            if (prevJob == "1")
                            {
                                double totalbasic = Convert.ToDouble(lstPreviousJob?.Where(x => x.objEmployee.emp_code == emp_code).Sum(x => x.TotalBasic));
                                double totalallow = Convert.ToDouble(lstPreviousJob?.Where(x => x.objEmployee.emp_code == emp_code).Sum(x => x.Totalallow));
                                double totalhra = Convert.ToDouble(lstPreviousJob?.Where(x => x.objEmployee.emp_code == emp_code).Sum(x => x.TotalHra));

                                prevPF = prevPF + (totalbasic + totalallow + totalhra + Convert.ToDouble(lstPreviousJob?.Where(x => x.objEmployee.emp_code == emp_code).Sum(x => x.TotalDA)));
                            }
                            // For example, 600000 of income less 550000 already challaned leaves
                            // 50000 to add to the latest detail.
                            newTaxIncome = newTaxIncome - prevPF - oldChallanTax - Convert.ToDouble(profTax) - Convert.ToDouble(Totalpf);

                            List<Form16D> empWiseChallan = lstForm16D.Where(x => x.emp_code == emp_code)?.ToList();
                            // The latest challan is the one with the highest tmnth_year, ties
                            // broken by the higher sr_no. The value is 0 when the employee has
                            // none.
                            int lastSrNo = lstForm16B.Where(x => empWiseChallan.Any(y => y.form16b_sr_no == x.sr_no))?.OrderByDescending(x => x.tmnth_year)?.ThenByDescending(x => x.sr_no)?.FirstOrDefault()?.sr_no ?? 0;

                            // With isUpdateInMarch set, the update applies only when that challan
                            // ends in month 3. Otherwise it always applies.
                            if (isUpdateInMarch && CommonFunctions.GetMnthFromMnthYear(Convert.ToInt32(lstForm16B.Where(x => x.sr_no == lastSrNo).FirstOrDefault().tmnth_year)) == 3)
                            {
                                sr_no = lastSrNo;
                                form16d = lstForm16D.Where(x => x.emp_code == emp_code && x.form16b_sr_no == lastSrNo).FirstOrDefault();
                                form16d.TaxIncome += newTaxIncome;
                            }
                            else if (!isUpdateInMarch)
                            {
                                sr_no = lastSrNo;
                                form16d = lstForm16D.Where(x => x.emp_code == emp_code && x.form16b_sr_no == lastSrNo).FirstOrDefault();
                                form16d.TaxIncome += newTaxIncome;
                            }

                            // Only details left with positive taxable income are saved. The rest
                            // are listed under a single heading.
                            if (sr_no > 0 && form16d.TaxIncome > 0)
                            {
                                lstForm16DFinal.Add(form16d);
                            }
                            else if (sr_no > 0)
                            {
                                if (isShowEmployees)
                                {
                                    employeeSb.Append("List of Employees for those whose Utility not run because Tax Income going Negative or Zero").Append("\n");
                                    isShowEmployees = false;
                                }
                                employeeSb.Append($"{dr["emp_t_code"]} - {dr["emp_name"]}").Append("\n");
                            }
                        }
                    }

                    // Each detail is saved separately, outside any transaction. Successes are
                    // logged, and failures are listed under one heading.
                    if (lstForm16DFinal != null && lstForm16DFinal.Count > 0)
                    {
                        bool flag = true;
                        UserLog objUserLog = new UserLog();
                        foreach (Form16D newForm16D in lstForm16DFinal)
                        {
                            int retVal = objTDSChallanEntryDB.SaveForm16D(newForm16D);
                            var emp = dtEmp.AsEnumerable().Where(x => Convert.ToInt32(x["emp_code"]) == newForm16D.emp_code).FirstOrDefault();
                            if (retVal > 0)
                            {
                                objUserLog = new UserLog();
                                objUserLog.UserId = objSpineUserIdentity.UserId;
                                objUserLog.EntryTime = System.DateTime.Now;
                                objUserLog.ModuleId = "TDS Utility";
                                objUserLog.ActionId = (byte)UserLog.UserLogMode.EDIT;
                                objUserLog.Remarks = string.Format("{0} run for employee {1}-{2} for {3} Year.", objUserLog.ModuleId, emp["emp_name"], emp["emp_t_code"], CommonFunctions.GetFinancialYear(CommonFunctions.GetStartDateOfMonth(fromMnthYear)));
                                objUserLogManager.Save(objUserLog);
                            }
                            else
                            {
                                if (flag)
                                {
                                    employeeSb.Append("Not able to update following employee").Append("\n");
                                    flag = false;
                                }
                                employeeSb.Append($"{emp["emp_t_code"]} - {emp["emp_name"]}");
                            }
                        }
                    }
                    // logMsg collects the not-generated, non-positive and failed lists in that
                    // order.
                    logMsg = employeeSb.ToString();
                }

                return isSuccess;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("fail to execute RunTDSUtility", ex, MethodBase, ExceptionHandler.ExceptionType.LOG_FILE);
                return false;
            }
        }
        #endregion
    }
}
