/*
 * Manages salary columns (the allowance, deduction and variable heads defined per grade) on top of
 * SalaryColumnDB: it validates and saves a column, writes audit entries, deletes, lists and sorts
 * columns, copies columns or chosen column options from one grade to others, and builds report and
 * spreadsheet column layouts. A save runs ValidateData, then the DB save, then either a per-field
 * DetailedLog or an AddLog entry, and finally flags the grade's Regular salary structure with
 * RedProc when something changed. The instance fields objSalaryColumnDB, ErrorMsg and retVal are
 * shared between calls. Nearly every public method catches its own exceptions, logs them through
 * ExceptionHandler and returns null, false or a message string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.BLL;
using SylaTec;
using FarPoint.Web.Spread.Model;
using FarPoint.Web.Spread.Model.Data;
using FarPoint.Mvc.Spread;
using DaldeNix.DAL;
using SpinePayCommon.BLL;
using SpinePayCommon.BO;
using System.Data;
using Newtonsoft.Json.Linq;

namespace DaldeNix.BLL
{
    /// <summary>
    /// Business layer for the salary column master. One instance is bound to a single user identity
    /// and to a company code or a provider; callers read the public ErrorMsg after a failed call to
    /// find out why it failed.
    /// </summary>
    public class SalaryColumnManager
    {
        /// <summary>
        /// Identity of the calling user; it supplies UserId for log entries and is handed to every
        /// DB object and manager built here.
        /// </summary>
        SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity;
        /// <summary>
        /// Used as the ModuleId in the log entries written by AddLogForOrder and AddLogForPrioDed.
        /// </summary>
        public static string MODULENAME = "Salary Column";
        /// <summary>
        /// Type name passed to Type.GetType in each catch block, so exception log entries are
        /// tagged with a calling class.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.BLL.SalaryColumnManager";
        /// <summary>
        /// Data access object for salary columns. SavePayslipPrintOrder, UpdatePFFormula,
        /// SetDedPriority and GetInvalidSalaryHead replace it with a company-code instance, so a
        /// manager built with a provider uses the company-code form after any of those calls.
        /// </summary>
        SalaryColumnDB objSalaryColumnDB = null;
        /// <summary>
        /// Last validation or lookup message. ValidateData and GetColCodesAndNamesForSpread set it,
        /// and Save returns it when the save fails.
        /// </summary>
        public string ErrorMsg = "";
        /// <summary>
        /// Returned by Save after a successful save when it is not empty; no method in this class
        /// assigns it, so Save returns "" on success.
        /// </summary>
        string WarningMsg = "";
        /// <summary>
        /// Result code shared by both Delete overloads and the list Save; Save(FpSpread, …),
        /// CopyColumnMaster and UpdatePFFormula use their own local retVal.
        /// </summary>
        private int retVal = 0;
        /// <summary>
        /// Decrypted company code. Only the identity constructor fills it; under the provider
        /// constructor it stays empty, yet AddLog, Delete and the methods that rebuild
        /// objSalaryColumnDB still pass it on.
        /// </summary>
        string mCompanyCode = string.Empty;
        private string mProvider = string.Empty;
        /// <summary>
        /// Database type code passed to SalaryColumnDB by the provider constructor; the identity
        /// constructor leaves it at 0.
        /// </summary>
        int dbType = 0;

        /// <summary>
        /// Builds the manager for the identity's company: the encrypted CompanyCode from the
        /// identity is decrypted with GlobalFunctions.SpineDecrypt, and the result both opens
        /// SalaryColumnDB and is kept for the log and setup lookups.
        /// </summary>
        public SalaryColumnManager(SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objSalaryColumnDB = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);
        }

        /// <summary>
        /// Builds the manager against an explicit provider and database type. mCompanyCode is left
        /// empty, so the later lookups that read it receive an empty company code.
        /// </summary>
        public SalaryColumnManager(string mProvider, SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity, int dbType)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            this.mProvider = mProvider;
            this.dbType = dbType;
            objSalaryColumnDB = new SalaryColumnDB(mProvider, objSpineUserIdentity, dbType);
        }

        /// <summary>
        /// Adds or updates one salary column. The result is "" on success (or WarningMsg),
        /// otherwise ErrorMsg or the resource SaveError text. IsImport only changes the log mode
        /// used for a new column. obj is changed in place by validation, so callers see the
        /// normalised formula and loan_part afterwards.
        /// </summary>
        public string Save(FpSpread sp, SalaryColumn obj, List<PageField> lstPageField, bool IsImport = false)
        {
            Dictionary<string, object> objforMacro = new Dictionary<string, object>();
            int retVal = 0;
            try
            {
                // Every column saved here has sal_reg forced to "N", whatever the caller sent.
                obj.sal_reg = "N";
                bool isExists = false;
                // The stored row for the same grade and code decides between edit and add, and it
                // is later used as the "before" image in DetailedLog. GetItem returns null on
                // error, so a lookup failure is treated as a new column.
                SalaryColumn objOld = GetItem(obj.objGrade.GradeId, obj.col_code);
                if (objOld != null)
                {
                    isExists = true;
                }

                // The DB save runs only when validation passes; otherwise retVal stays 0 and the
                // failure branch returns ErrorMsg.
                if (ValidateData(sp, obj, lstPageField))
                {
                    retVal = objSalaryColumnDB.Save(obj);
                }

                if (retVal >= 1)
                {
                    // ForMacro is saved in a second, partial update keyed by col_code with grade
                    // argument 0, the same form SavePayslipPrintOrder uses when CopyAllGrade is
                    // set; the bool is stored as 0 or 1.
                    objforMacro.Add("ForMacro", Convert.ToInt32(obj.ForMacro));
                    retVal = objSalaryColumnDB.Save(objforMacro, obj.col_code,0);
                    bool isChange = false;
                    // An edit logs one entry per changed field, and isChange stays false when no
                    // field differs. A new column logs a single Add (or Import) entry and always
                    // counts as changed.
                    if (isExists)
                        DetailedLog(UserLog.UserLogMode.Edit, obj, objOld,lstPageField,ref isChange);
                    else
                    {
                        isChange = true;
                        AddLog(isExists ? UserLog.UserLogMode.Edit : (IsImport ? UserLog.UserLogMode.Import : UserLog.UserLogMode.Add), obj,"");
                    }
                    // Any change sets RedProc to 1 on the grade's Regular salary structure through
                    // SalaryStructureDB.Save, for that grade only.
                    if (isChange)
                    {
                        SalaryStructureDB salStrDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Regular, objSpineUserIdentity);
                        Dictionary<string, object> ObjDict = new Dictionary<string, object>();
                        ObjDict.Add("RedProc", (int)1);
                        salStrDB.Save(ObjDict, 0, 0, "", 0, obj.objGrade.GradeId);
                    }
                    if (WarningMsg != string.Empty)
                    {
                        return WarningMsg;
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    // Validation failures and DB failures end up here alike; an empty ErrorMsg
                    // falls back to the generic save error.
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
                // Exceptions from any step, the logging and structure flag included, are logged
                // and reported as a plain save error; a DB save may already have happened by then.
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog(SylaTec.Properties.Resources.SaveError, ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return SylaTec.Properties.Resources.SaveError;
            }
        }
        /// <summary>
        /// Checks a column before saving, fills ErrorMsg with the field caption plus the reason,
        /// and normalises obj on the way. It runs in stages; each stage runs only while isValid is
        /// still true, and inside the first stage the else-if chain stops at the first failing
        /// field.
        /// </summary>
        private bool ValidateData(FpSpread sp, SalaryColumn obj, List<PageField> lstPageField)
        {
            try
            {
                bool isValid = true;
                // Allowed column-name characters: letters, digits, '.', '#', '&', '(', ')', '_'
                // and whitespace. An empty string also matches, but the required check before it
                // catches an empty name.
                Regex r = new Regex("^[A-Za-z0-9.#&()_\\s]*$");
                // Column code check, passing 5 as the limit. Validate.InputString writes its
                // message into ErrorMsg through ref, and the field caption is then put in front of
                // it.
                if (!Validate.InputString(obj.col_code, ref ErrorMsg, true, true, true, 5))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "col_code") + ErrorMsg;
                }
                else if (!Validate.InputString(obj.col_name, ref ErrorMsg, true, false, true, 20))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "col_name") + ErrorMsg;
                }
                else if (obj.col_name.Length > 0 && !r.IsMatch(obj.col_name))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "col_name") + " can contain .#&() special characters.";
                }
                else if (!Validate.InputDouble(obj.ex_limit, ref ErrorMsg, false, true, 0, 9999999999))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "ex_limit") + ErrorMsg;
                }
                else if (!Validate.InputString(obj.ColNarr, ref ErrorMsg, false, true, true, 100))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "ColNarr") + ErrorMsg;
                }
                else if (!Validate.InputString(obj.OppAccountCode, ref ErrorMsg, false, true, true, 50))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "OppAccountCode") + ErrorMsg;
                }
                else if (!Validate.InputString(obj.AccountCode, ref ErrorMsg, false, true, true, 50))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "AccountCode") + ErrorMsg;
                }
                else if (obj.col_name.Contains("()"))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "col_name") + " can not contain ( ).";
                }
                else if (IsSalaryColumnExist(obj.objGrade.GradeId, obj.col_code, obj.col_name))
                {
                    isValid = false;
                    ErrorMsg = FieldCaption(lstPageField, "col_name") + " already exist in selected grade.";
                }

                if (isValid)
                {
                    // Actual and ActualAfterCalculation columns need a formula and are parsed
                    // against the spread. All other types go to the else branch, which uses a
                    // different set of InputString flags.
                    if (obj.f_slab == SalaryColumn.SalaryColumnType.Actual || obj.f_slab == SalaryColumn.SalaryColumnType.ActualAfterCalculation)
                    {
                        if (!Validate.InputString(obj.frmla, ref ErrorMsg, true, false, true, 2000))
                        {
                            isValid = false;
                            ErrorMsg = FieldCaption(lstPageField, "frmla") + ErrorMsg;
                        }
                        // The parse runs even when the required check just above failed, so its
                        // message can replace the one from that check.
                        try
                        {
                            string tempFormula = obj.frmla;
                            SalaryStructureManager strMgr = new SalaryStructureManager(SalaryStructure.SalaryPayType.Regular,objSpineUserIdentity);
                            // IsValidFormula takes the formula by ref and may rewrite it. ErrorMsg
                            // receives the parser's reason, which is placed after "is not valid.".
                            if (!strMgr.IsValidFormula(sp, obj.col_code, ref tempFormula, ref ErrorMsg))
                            {
                                isValid = false;
                                ErrorMsg = FieldCaption(lstPageField, "frmla") + " is not valid. " + ErrorMsg;
                            }
                            // The rewritten formula is written back to obj whether or not it
                            // passed, so the saved value is the one the parser returned.
                            obj.frmla = tempFormula;
                        }
                        catch (Exception)
                        {
                            isValid = false;
                            ErrorMsg = FieldCaption(lstPageField, "frmla") + " is not valid.";
                        }

                    }
                    else
                    {
                        if (!Validate.InputString(obj.frmla, ref ErrorMsg, false, false, false, 0, false, true))
                        {
                            isValid = false;
                            ErrorMsg = FieldCaption(lstPageField, "frmla") + ErrorMsg;
                        }
                    }
                }
                if (isValid)
                {
                    // Percentage, Amount, PercentageOfBasic and the raw value 1000 are accepted
                    // only on At Pay Time columns.
                    if (obj.loan_part == SalaryColumn.AttachAs.Percentage ||
                        obj.loan_part == SalaryColumn.AttachAs.Amount ||
                        obj.loan_part == SalaryColumn.AttachAs.PercentageOfBasic ||
                        (int)obj.loan_part == 1000
                        )
                    {
                        if (obj.f_slab != SalaryColumn.SalaryColumnType.AtPayTime)
                        {
                            isValid = false;
                            ErrorMsg = FieldCaption(lstPageField, "f_slab") + " should be At Pay Time";
                        }
                    }
                }

                if (isValid)
                {
                    // CED attachment requires LoanInt to be 0 and a code starting with 'a' or 'A'.
                    // When only the LoanInt test fails, ErrorMsg is left empty and Save then falls
                    // back to SaveError.
                    if (obj.loan_part == SalaryColumn.AttachAs.CED)
                    {
                        if (obj.LoanInt != 0)
                        {
                            isValid = false;
                            ErrorMsg = "";
                        }
                        if (obj.col_code.Substring(0, 1).ToLower() != "a")
                        {
                            isValid = false;
                            ErrorMsg = FieldCaption(lstPageField, "loan_part") + " as CED is only allowed with Allowance.";
                        }
                    }
                }

                if (isValid)
                {
                    // CTC Yearly requires a code starting with 'v' or 'V'; for example "v12"
                    // passes and "a12" fails.
                    if (obj.loan_part == SalaryColumn.AttachAs.CTCYearly)
                    {
                        if (obj.col_code.Substring(0, 1).ToLower() != "v")
                        {
                            isValid = false;
                            ErrorMsg = FieldCaption(lstPageField, "loan_part") + " as CTC Yearly is only allowed with " + FieldCaption(lstPageField, "col_code") + " of variable(v) type";
                        }
                    }
                }

                if (isValid)
                {
                    if (obj.f_slab == SalaryColumn.SalaryColumnType.Variable && obj.loan_part == SalaryColumn.AttachAs.CtcMonthly)
                    { }
                    else if (obj.loan_part == SalaryColumn.AttachAs.CtcAnnual)
                    { }
                    // The raw value 1000 is stored as None with LoanInt 1. CopyColumnMaster reads
                    // that pair, or a raw 1000 with LoanInt 1, back as loan_part 0 plus LoanInt.
                    if ((int)obj.loan_part == 1000)
                    {
                        obj.loan_part = SalaryColumn.AttachAs.None;
                        obj.LoanInt = 1;
                    }
                }

                return isValid;
            }
            catch (Exception ex)
            {
                // A thrown exception counts as invalid, and ErrorMsg gets a fixed message with no
                // caption.
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Validation failed for Column master.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                ErrorMsg = " failed to validate!";
                return false;
            }
        }

        /// <summary>
        /// Returns the caption of the first PageField whose FieldName matches, or null when the
        /// page does not have that field. Concatenating null gives just the message text, and
        /// DetailedLog tests for null to skip fields that are absent from the page.
        /// </summary>
        private string FieldCaption(List<PageField> lstPageField, string fieldName)
        {
            return lstPageField.Where(a => a.FieldName == fieldName).FirstOrDefault()?.FieldCaption;
        }

        /// <summary>
        /// Writes one summary audit entry for a column. ModuleId is the page header for "col_mast",
        /// and copyFromGrade fills the source grade for Copy and Import. Returns true only when
        /// UserLogManager.Save returns an empty string.
        /// </summary>
        private bool AddLog(UserLog.UserLogMode pAction, SalaryColumn objSalaryColumn, string copyFromGrade = "")
        {
            SpinePayCommon.DAL.UserPageDB objUserPageDB = new SpinePayCommon.DAL.UserPageDB(mCompanyCode);
            string pageId = objUserPageDB.GetPageHeader("col_mast");

            SpinePayCommon.BO.UserLog objUserLog = new SpinePayCommon.BO.UserLog();
            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = System.DateTime.Now;
            objUserLog.ModuleId = pageId;
            objUserLog.ActionId = (byte)pAction;
            // EntryBy is set to 0 here and overwritten with 1 before saving, so entries from this
            // method carry 1.
            objUserLog.EntryBy = 0;

            // Remarks are set only for Add, Edit, Delete, Select, Copy and Import; any other mode
            // saves the entry with Remarks left unset.
            if (pAction == UserLog.UserLogMode.Add)
                objUserLog.Remarks = objUserLog.ModuleId + " new record added : " + objSalaryColumn.objGrade.grade + "," + objSalaryColumn.col_code;
            else if (pAction == UserLog.UserLogMode.Edit)
                objUserLog.Remarks = objUserLog.ModuleId + " record edited : " + objSalaryColumn.objGrade.grade + "," + objSalaryColumn.col_code;
            else if (pAction == UserLog.UserLogMode.Delete)
                objUserLog.Remarks = objUserLog.ModuleId + " record deleted: " + objSalaryColumn.objGrade.grade + "," + objSalaryColumn.col_code;
            else if (pAction == UserLog.UserLogMode.Select)
                objUserLog.Remarks = objUserLog.ModuleId + " record viewed : " + objSalaryColumn.objGrade.grade + "," + objSalaryColumn.col_code;
            else if (pAction == UserLog.UserLogMode.Copy)
                objUserLog.Remarks = objUserLog.ModuleId + " record copied : From " + copyFromGrade + " to " + objSalaryColumn.objGrade.grade + " for column code " + objSalaryColumn.col_code + ".";
            else if (pAction == UserLog.UserLogMode.Import)
                objUserLog.Remarks = objUserLog.ModuleId + " record imported : From " + copyFromGrade + " to " + objSalaryColumn.objGrade.grade + " for column code " + objSalaryColumn.col_code + ".";

            objUserLog.EntryBy = 1;

            UserLogManager objUserLogMgr = new UserLogManager(objSpineUserIdentity);
            if (objUserLogMgr.Save(objUserLog) == string.Empty)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Logs the payslip print-order change once per SavePayslipPrintOrder call, naming either
        /// the first column's grade or "all grade" depending on CopyAllGrade. Only the Edit mode
        /// gets remarks.
        /// </summary>
        private bool AddLogForOrder(UserLog.UserLogMode pAction, SalaryColumn objSalaryColumn, bool CopyAllGrade)
        {
            SpinePayCommon.DAL.UserPageDB objUserPageDB = new SpinePayCommon.DAL.UserPageDB(mCompanyCode);
            // Unlike AddLog, the module id is the MODULENAME constant and not a page header;
            // objUserPageDB is created but not read.
            string pageId = SalaryColumnManager.MODULENAME;

            SpinePayCommon.BO.UserLog objUserLog = new SpinePayCommon.BO.UserLog();
            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = System.DateTime.Now;
            objUserLog.ModuleId = pageId;
            objUserLog.ActionId = (byte)pAction;
            objUserLog.EntryBy = 0;

            if (pAction == UserLog.UserLogMode.Edit)
            {
                if (!CopyAllGrade)
                    objUserLog.Remarks = objUserLog.ModuleId + " apply order in Allowances,Deductions and Variables for grade : " + objSalaryColumn.objGrade.grade;
                else
                    objUserLog.Remarks = objUserLog.ModuleId + " apply order in Allowances,Deductions and Variables for all grade";
            }

            objUserLog.EntryBy = 1;

            UserLogManager objUserLogMgr = new UserLogManager(objSpineUserIdentity);
            if (objUserLogMgr.Save(objUserLog) == string.Empty)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Compares the new and stored column field by field and saves one log entry for each field
        /// that differs, such as "&lt;caption&gt; edited from 'X' to 'Y' for a3 of GradeA". It only
        /// ever sets isChange to true, so the caller must start it at false. It always returns
        /// true.
        /// </summary>
        private bool DetailedLog(UserLog.UserLogMode pAction, SalaryColumn objNew, SalaryColumn objOld, List<PageField> lstPageField,ref bool isChange)
        {
            // One UserLog object is reused for every entry; only Remarks and LogId change between
            // saves, and entries are written under ModuleId "Salary Heads".
            UserLog objUserLog = new UserLog();
            UserLogManager logMgr = new UserLogManager(objSpineUserIdentity);
            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = System.DateTime.Now;
            objUserLog.ModuleId = "Salary Heads";
            objUserLog.ActionId = (byte)pAction;
            objUserLog.EntryBy = objSpineUserIdentity.UserId;
            if (objNew.col_name != objOld.col_name)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "col_name") + " edited from '" + objOld.col_name + "' to '" + objNew.col_name + "' for " + objNew.col_code + " of " + objNew.objGrade.grade;
                // LogId is put back to 0 before each save of the shared log object.
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if (objNew.f_slab != objOld.f_slab)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "f_slab") + " edited from '" + objOld.f_slab + "' to '" + objNew.f_slab + "' for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if (objNew.loan_part != objOld.loan_part)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "loan_part") + " edited from " + objOld.loan_part + " to " + objNew.loan_part + " for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if (objNew.frmla != objOld.frmla)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "frmla") + " edited from '" + objOld.frmla + "' to '" + objNew.frmla + "' for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            // A null new value counts as "", so it matches a stored "" but is logged as a change
            // against a stored null. AccountCode and OppAccountCode below follow the same rule.
            if (Convert.ToString(objNew.ColNarr??"") != objOld.ColNarr)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "ColNarr") + " edited from '" + objOld.ColNarr + "' to '" + objNew.ColNarr + "' for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if (objNew.slip != objOld.slip)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "slip") + " edited from " + objOld.slip + " to " + objNew.slip + " for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if (objNew.round_to != objOld.round_to)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "round_to") + " edited from " + objOld.round_to + " to " + objNew.round_to + " for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if (objNew.p_day != objOld.p_day)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "p_day") + " edited from " + objOld.p_day + " to " + objNew.p_day + " for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if (objNew.w_day != objOld.w_day)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "w_day") + " edited from " + objOld.w_day + " to " + objNew.w_day + " for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            // taxable, ex_limit and ActualBasis differences are logged only when the page defines
            // a caption for that field.
            if (objNew.taxable != objOld.taxable && FieldCaption(lstPageField, "taxable") != null)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "taxable") + " edited from " + objOld.taxable + " to " + objNew.taxable + " for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if (objNew.ex_limit != objOld.ex_limit && FieldCaption(lstPageField, "ex_limit") != null)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "ex_limit") + " edited from '" + objOld.ex_limit + "' to '" + objNew.ex_limit + "' for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if (Convert.ToString(objNew.AccountCode??"") != objOld.AccountCode)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "AccountCode") + " edited from '" + objOld.AccountCode + "' to '" + objNew.AccountCode + "' for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if (Convert.ToString(objNew.OppAccountCode??"") != objOld.OppAccountCode)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "OppAccountCode") + " edited from '" + objOld.OppAccountCode + "' to '" + objNew.OppAccountCode + "' for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            // IsExclCTC is shown as "Yes" only for the value 1; every other value prints "No".
            if (objNew.IsExclCTC != objOld.IsExclCTC)
            {
                isChange = true;
                string newIsExZoneAddln = "No";
                string oldIsExZoneAddln = "No";
                if (objNew.IsExclCTC == 1)
                    newIsExZoneAddln = "Yes";
                if (objOld.IsExclCTC == 1)
                    oldIsExZoneAddln = "Yes";
                objUserLog.Remarks = FieldCaption(lstPageField, "IsExclCTC") + " edited from " + oldIsExZoneAddln + " to " + newIsExZoneAddln + " for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if (objNew.ActualBasis != objOld.ActualBasis && FieldCaption(lstPageField, "ActualBasis") != null)
            {
                isChange = true;
                string newIsExZoneAddln = "No";
                string oldIsExZoneAddln = "No";
                // ActualBasis prints "Yes" only for "Y"; any other value, null included, prints
                // "No".
                if (objNew.ActualBasis == "Y")
                    newIsExZoneAddln = "Yes";
                if (objOld.ActualBasis == "Y")
                    oldIsExZoneAddln = "Yes";
                objUserLog.Remarks = FieldCaption(lstPageField, "ActualBasis") + " edited from " + oldIsExZoneAddln + " to " + newIsExZoneAddln + " for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if (objNew.SaveEmppayHis != objOld.SaveEmppayHis)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "SaveEmppayHis") + " edited from " + objOld.SaveEmppayHis + " to " + objNew.SaveEmppayHis + " for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if (objNew.AllowDecimal != objOld.AllowDecimal)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "AllowDecimal") + " edited from " + objOld.AllowDecimal + " to " + objNew.AllowDecimal + " for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if (objNew.HugLoan != objOld.HugLoan)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "HugLoan") + " edited from " + objOld.HugLoan + " to " + objNew.HugLoan + " for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if (objNew.DontOverride != objOld.DontOverride)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "DontOverride") + " edited from " + objOld.DontOverride + " to " + objNew.DontOverride + " for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if (objNew.ForMacro != objOld.ForMacro)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "ForMacro") + " edited from " + objOld.ForMacro + " to " + objNew.ForMacro + " for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }
            if(objNew.f_slab_Arrears!=objOld.f_slab_Arrears)
            {
                // The message depends only on the old arrears type: when it was anything but At
                // Pay Time, the change is logged as a move to At Pay Time, and otherwise as a move
                // to the Actual column type.
                if (objOld.f_slab_Arrears != SalaryColumn.SalaryColumnType.AtPayTime)
                {
                    objUserLog.Remarks = FieldCaption(lstPageField, "f_slab_Arrears") + " edited from 'Mark as Actual column type' to 'Mark as At Pay Time' for " + objNew.col_code + " of " + objNew.objGrade.grade;
                }
                else
                {
                    objUserLog.Remarks = FieldCaption(lstPageField, "f_slab_Arrears") + " edited from 'Mark as At Pay Time' to 'Mark as Actual column type' for " + objNew.col_code + " of " + objNew.objGrade.grade;
                }
                isChange = true;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }

            if (objNew.FBTFlag != objOld.FBTFlag)
            {
                isChange = true;
                objUserLog.Remarks = FieldCaption(lstPageField, "FBTFlag") + " edited from " + objOld.FBTFlag + " to " + objNew.FBTFlag + " for " + objNew.col_code + " of " + objNew.objGrade.grade;
                objUserLog.LogId = 0;
                logMgr.Save(objUserLog);
            }


            return true;
        }

        /// <summary>
        /// Fetches one column by grade and code; returns null both when the DB finds none and when
        /// it throws, so callers cannot tell the two apart.
        /// </summary>
        public SalaryColumn GetItem(int gradeId, string colCode)
        {
            try
            {
                SalaryColumn objSalaryColumn = objSalaryColumnDB.GetItem(gradeId, colCode);
                return objSalaryColumn;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Salary Column list.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }

        /// <summary>
        /// Columns of one grade, sorted by col_code with GlobalFunctions.SortByAlphaNumeric. A null
        /// list from the DB makes Sort throw, which is caught and also returns null.
        /// </summary>
        public List<SalaryColumn> GetList(int gradeId)
        {
            try
            {
                List<SalaryColumn> lstSalaryColumn = objSalaryColumnDB.GetList(gradeId);
                lstSalaryColumn.Sort((s1, s2) => GlobalFunctions.SortByAlphaNumeric(s1.col_code, s2.col_code));

                return lstSalaryColumn;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Salary Column list.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }

        public List<SalaryColumn> GetColumnCodes(List<string> pColumns, string pGr_code)
        {
            List<SalaryColumn> lstSalaryColumn = null;
            return lstSalaryColumn;
        }
        public List<SalaryColumn> GetColumnNames(List<string> pColumns, string pGr_code)
        {
            List<SalaryColumn> lstSalaryColumn = null;
            return lstSalaryColumn;
        }
        public List<SalaryStructure> GetSalaryStrcuture(int mEmpCode, int mYear1 = 0, int mYear2 = 0)
        {
            SalaryStructureDB objDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Regular, objSpineUserIdentity);
            List<SalaryStructure> lst = null;
            return lst;
        }
        public List<SalaryStructure> GetSalaryPay(int mEmpCode, int mYear1 = 0, int mYear2 = 0)
        {
            SalaryStructureDB objDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Pay, objSpineUserIdentity);
            List<SalaryStructure> lst = null;
            return lst;
        }

        /// <summary>
        /// Column codes for a grade from SalaryColumnDB.GetNewColumnCode, sorted the same way as
        /// GetList(int).
        /// </summary>
        public List<SalaryColumn> GetNewColumnCode(int GradeId)
        {
            try
            {
                List<SalaryColumn> lstSalaryColumn = objSalaryColumnDB.GetNewColumnCode(GradeId);
                lstSalaryColumn.Sort((s1, s2) => GlobalFunctions.SortByAlphaNumeric(s1.col_code, s2.col_code));

                return lstSalaryColumn;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch New Column Code list.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }

        /// <summary>
        /// Deletes one column and logs it. The result is "" on success, DeleteRefError when the DB
        /// reports -2, and DeleteError for every other result or exception.
        /// </summary>
        public string Delete(SalaryColumn obj)
        {
            try
            {
                BatchMastDB objBatchMaster = new BatchMastDB(mCompanyCode,objSpineUserIdentity);

                retVal = objSalaryColumnDB.Delete(obj);
                if (retVal >= 1)
                {
                   // The log result is ignored, so a failed log write still returns success.
                   AddLog(UserLog.UserLogMode.Delete, obj);
                    return "";
                }
                else
                {
                    if (retVal == -2)
                    {
                        return SylaTec.Properties.Resources.DeleteRefError;
                    }
                    return SylaTec.Properties.Resources.DeleteError;
                }
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete column master.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return SylaTec.Properties.Resources.DeleteError;
            }
        }

        /// <summary>
        /// Deletes every column of a grade, using the shared retVal field. No audit entry is
        /// written, and any result below 1 gives DeleteError.
        /// </summary>
        public string Delete(int gradeId)
        {
            try
            {
                retVal = objSalaryColumnDB.Delete(gradeId);
                if (retVal >= 1)
                {
                    return "";
                }
                else
                {
                    return SylaTec.Properties.Resources.DeleteError;
                }
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete bank master.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return "Record not deleted.";
            }
        }

        /// <summary>
        /// All columns of all grades, unsorted. GetHeadReport builds its grid from this list.
        /// </summary>
        public List<SalaryColumn> GetList()
        {
            try
            {
                List<SalaryColumn> lstSalaryColumn = objSalaryColumnDB.GetList();
                return lstSalaryColumn;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Salary Column list.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }
        /// <summary>
        /// Columns whose code equals pColumn across all grades; UpdatePFFormula uses it to find
        /// every grade's copy of one column.
        /// </summary>
        public List<SalaryColumn> GetList(string pColumn)
        {
            try
            {
                List<SalaryColumn> lstSalaryColumn = objSalaryColumnDB.GetList(pColumn);
                return lstSalaryColumn;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Salary Column list.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }

        /// <summary>
        /// Passes the column list, grade ids, filters and coltype straight to the DB filter query;
        /// exceptions give null.
        /// </summary>
        public List<SalaryColumn> GetList<T>(List<string> pColumns, string pColumn, List<int> pGradeIds, int pGradeId, List<T> pfilters, string coltype = "")
        {
            try
            {
                List<SalaryColumn> lst = objSalaryColumnDB.GetList(pColumns, pColumn, pGradeIds, pGradeId, pfilters, coltype);
                return lst;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Can not fetch salary column list.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }

        /// <summary>
        /// Allowance columns for a grade, unsorted; null on error. GetVariables and GetDeductions
        /// below work the same way, and GetDeductions defaults the grade to 0.
        /// </summary>
        public List<SalaryColumn> GetAllowances(int GradeId)
        {
            try
            {
                List<SalaryColumn> lstSalaryColumn = objSalaryColumnDB.GetAllowances(GradeId);
                return lstSalaryColumn;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch GetAllowances.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }

        public List<SalaryColumn> GetVariables(int GradeId)
        {
            try
            {
                List<SalaryColumn> lstSalaryColumn = objSalaryColumnDB.GetVariables(GradeId);
                return lstSalaryColumn;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch GetVariables.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }

        public List<SalaryColumn> GetDeductions(int GradeId = 0)
        {
            try
            {
                List<SalaryColumn> lstSalaryColumn = objSalaryColumnDB.GetDeductions(GradeId);
                return lstSalaryColumn;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch GetDeductions.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }




        /// <summary>
        /// Collects column codes from SalaryStructureDB.GetColForSql: allowances, deductions and
        /// variables, or variables alone when onlyVariables is true.
        /// </summary>
        public List<string> GetColumnSetupColCodes(bool onlyVariables)
        {
            try
            {
                List<string> lstColCodes = new List<string>();
                System.Text.StringBuilder objSB = new System.Text.StringBuilder();
                // The three fragments are joined with commas into one string, which
                // CsharpHelper.ConvertToListString then turns into the returned list.
                if (!onlyVariables)
                {
                    objSB.Append(SalaryStructureDB.GetColForSql("a", "", false, "", "", false, 1, "", false, false));
                    objSB.Append(",");
                    objSB.Append(SalaryStructureDB.GetColForSql("d", "", false, "", "", false, 1, "", false, false));
                    objSB.Append(",");
                }
                objSB.Append(SalaryStructureDB.GetColForSql("v", "", false, "", "", false, 1, "", false, false));
                lstColCodes = CsharpHelper.ConvertToListString(objSB.ToString());
                return lstColCodes;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch ColumnSetup ColCodes.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }

        /// <summary>
        /// Columns for several grades at once; CopyColumnMaster and GetColCodesAndNamesForSpread
        /// use this overload to load target grades.
        /// </summary>
        public List<SalaryColumn> GetList(List<int> pGradeIds)
        {
            try
            {
                List<SalaryColumn> lstSalaryColumn = objSalaryColumnDB.GetList(pGradeIds);
                return lstSalaryColumn;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Salary Column list.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }
        public List<SalaryColumn> GetList(List<string> pColumns)
        {
            try
            {
                List<SalaryColumn> lstSalaryColumn = objSalaryColumnDB.GetList(pColumns);
                return lstSalaryColumn;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Salary Column list.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }
        /// <summary>
        /// Filtered columns of one grade; the filter element type is passed through to the DB
        /// unchanged.
        /// </summary>
        public List<SalaryColumn> GetList<T>(int pGradeId, List<T> objFilters)
        {
            try
            {
                List<SalaryColumn> lstSalaryColumn = objSalaryColumnDB.GetList(pGradeId, objFilters);
                return lstSalaryColumn;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Salary Column list.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }

        public List<SalaryColumn> GetList<T>(List<int> pGradeIds, List<T> objFilters)
        {
            try
            {
                List<SalaryColumn> lstSalaryColumn = objSalaryColumnDB.GetList(pGradeIds, objFilters);
                return lstSalaryColumn;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch Salary Column list.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }

        /// <summary>
        /// Builds the ordered column list for a salary spread: fixed employee and control columns
        /// first, then one entry per salary column code used by the selected employees' grades,
        /// then the optional day and point columns. Returns null when no employee matches (with
        /// ErrorMsg set) or on error.
        /// </summary>
        public List<SalaryColumn> GetColCodesAndNamesForSpread(StandardFilters objStandardFilters, List<object> lstSalaryColumnTypeFilters, int batchId, bool IsMultipleSalStruct = false,string makerCheckerType="")
        {
            try
            {
                List<SalaryColumn> lstSalaryColumn = null;
                EmployeeManager empMgr = new EmployeeManager(objSpineUserIdentity);
                Dictionary<string, string> dictFilterForGrdId = new Dictionary<string, string>();
                dictFilterForGrdId.Add("gradeid", "empinfo");
                // Asks EmployeeManager for the filtered employees, with an extra "gradeid" field
                // taken from "empinfo", so each row has the grade the rest of the method needs.
                DataTable dtEmp = empMgr.GetList(objStandardFilters, dictFilterForGrdId, batchId);
                if (dtEmp != null && dtEmp.Rows.Count > 0)
                {
                    lstSalaryColumn = new List<SalaryColumn>();
                    // These fixed columns always lead, in this order; col_code holds the query
                    // field and col_name the heading.
                    lstSalaryColumn.Add(new SalaryColumn() { col_code = "empinfo.emp_code", col_name = "emp_code" });
                    lstSalaryColumn.Add(new SalaryColumn() { col_code = "empinfo.gradeid", col_name = "GradeID" });
                    lstSalaryColumn.Add(new SalaryColumn() { col_code = "mnth_year", col_name = "mnth_year" });
                    lstSalaryColumn.Add(new SalaryColumn() { col_code = "RedProc", col_name = "RedProc" });
                    lstSalaryColumn.Add(new SalaryColumn() { col_code = "empinfo.emp_t_code", col_name = "Code" });
                    lstSalaryColumn.Add(new SalaryColumn() { col_code = "empinfo.emp_name", col_name = "Name" });
                    lstSalaryColumn.Add(new SalaryColumn() { col_code = "month_daily", col_name = "Monthly/Daily" });
                    // The "Action" column is added only when a maker/checker type is given.
                    if (!string.IsNullOrWhiteSpace(makerCheckerType))
                        lstSalaryColumn.Add(new SalaryColumn() { col_code = "Checker", col_name = "Action" });

                    if (IsMultipleSalStruct)
                    {
                        lstSalaryColumn.Add(new SalaryColumn() { col_code = "CurrencyId", col_name = "Currency" });
                        lstSalaryColumn.Add(new SalaryColumn() { col_code = "basic", col_name = "Basic" });
                    }

                    // Distinct grades of the matched employees; for example, rows with grade ids
                    // 3, 3 and 5 give [3, 5].
                    List<int> lstGradeId = dtEmp.AsEnumerable().Select(a => Convert.ToInt32(a["gradeid"])).Distinct().ToList();
                    // The type filters choose which codes appear, while the unfiltered list for
                    // the same grades supplies each code's full setup row.
                    var lstAllSalaryColumn = objSalaryColumnDB.GetList(lstGradeId, lstSalaryColumnTypeFilters);
                    var lstColCodesFromFormula = lstAllSalaryColumn?.Select(a => a.col_code).Distinct().ToList();
                    List<SalaryColumn> lstColSetupColumns = objSalaryColumnDB.GetList(lstGradeId);

                    if (lstColCodesFromFormula != null)
                    {
                        // For each distinct code, the first matching setup row from any of the
                        // grades is added. When grades share a code only one grade's name is
                        // shown, and a code without a setup row adds a null entry.
                        foreach (string col_code in lstColCodesFromFormula)
                        {
                            SalaryColumn objSalaryColumn = lstColSetupColumns.Where(a => a.col_code == col_code).FirstOrDefault();
                            lstSalaryColumn.Add(objSalaryColumn);
                        }
                    }
                   
                    // Multiple-structure spreads get extra day columns when the "Process" setup
                    // EmpWiseTotalDays is 1 (a missing value converts to 0), then three point
                    // columns. Without multiple structures, an empty code list from the filter
                    // query makes the method return null.
                    if (IsMultipleSalStruct)
                    {
                        SpinePayCommon.DAL.AppSetUpDB objAppSetUpDB = new SpinePayCommon.DAL.AppSetUpDB(mCompanyCode);
                        List<AppSetUp> lstAppSetUp = objAppSetUpDB.GetList("Process");
                        int mEmpWiseTotalDays = Convert.ToInt32(lstAppSetUp.Where(a => a.SetupType == "EmpWiseTotalDays")?.FirstOrDefault()?.SetupValue);
                        if (mEmpWiseTotalDays == 1)
                        {
                            lstSalaryColumn.Add(new SalaryColumn() { col_code = "tot_day", col_name = "Tot Days" });
                            lstSalaryColumn.Add(new SalaryColumn() { col_code = "day_present", col_name = "Day Present" });
                        }

                        lstSalaryColumn.Add(new SalaryColumn() { col_code = "mda_point", col_name = "DA Point" });
                        lstSalaryColumn.Add(new SalaryColumn() { col_code = "plb_point", col_name = "PLB Point" });
                        lstSalaryColumn.Add(new SalaryColumn() { col_code = "cri_point", col_name = "CRI Point" });
                    }
                    else if (lstColCodesFromFormula == null)
                        return null;
                }
                else
                {
                    // No matching employees: the list stays null and only ErrorMsg explains why.
                    ErrorMsg = SylaTec.Properties.Resources.NoEmployeeFound;
                }
                return lstSalaryColumn;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fill spread structure.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }

        /// <summary>
        /// Passes the duplicate check for grade, code and name straight to the DB; ValidateData
        /// calls it before every save.
        /// </summary>
        public bool IsSalaryColumnExist(int? GradeId, string colCode, string colName)
        {
            return objSalaryColumnDB.IsSalaryColumnExist(GradeId, colCode, colName);
        }

        /// <summary>
        /// Copies columns from one source grade to the grades listed in the filters, whose GradeID
        /// and GradeName strings are split into parallel lists indexed by i. With Options set, only
        /// the named properties of columns that already exist in the target grade are overwritten.
        /// Without Options, whole columns are saved into each grade, with an optional delete first.
        /// Returns "" or a message.
        /// </summary>
        public string CopyColumnMaster(int fromGradeId, string fromGradeName, StandardFilters objStandardFilters, bool deleteExisting, List<string> Options, List<string> lstCol_Codes)
        {
            try
            {
                StringBuilder sbError = new StringBuilder();
                List<int> lstGradeID = CsharpHelper.ConvertToListInt(objStandardFilters.GradeID);
                List<string> lstGradeName = CsharpHelper.ConvertToListString(objStandardFilters.GradeName);
                // Source columns come from a single grade and target columns from all selected
                // grades together; the per-grade filtering happens inside the loop.
                List<SalaryColumn> lstSalaryColumns_from = objSalaryColumnDB.GetList(fromGradeId);
                List<SalaryColumn> lstSalaryColumns_to = objSalaryColumnDB.GetList(lstGradeID);
                List<SalaryColumn> lstSalaryColumn = null;
                if (lstSalaryColumns_from != null)
                {
                    // With lstCol_Codes given, only those source codes are copied, compared by
                    // exact string equality.
                    if (lstCol_Codes != null)
                        lstSalaryColumns_from = lstSalaryColumns_from.Where(a => lstCol_Codes.Any(b => b.Equals(a.col_code))).ToList();

                    // i walks lstGradeName alongside lstGradeID, so both filter strings must list
                    // the grades in the same order and in the same number.
                    int i = 0;
                    foreach (int gradeId in lstGradeID)
                    {
                        if (Options != null)
                        {
                            if (lstSalaryColumns_to != null)
                            {
                                // Option mode skips a target grade that has no columns at all and
                                // records its name for the closing message.
                                bool exist = lstSalaryColumns_to.Exists(a => a.objGrade.GradeId == gradeId);
                                if (exist)
                                {
                                    foreach (SalaryColumn objSalaryColumn in lstSalaryColumns_from)
                                    {
                                        // Only codes that already exist in the target grade are
                                        // updated; a source code that is missing there is skipped
                                        // without a message.
                                        bool exist_inner = lstSalaryColumns_to.Exists(a => a.objGrade.GradeId == gradeId && a.col_code == objSalaryColumn.col_code);
                                        if (exist_inner)
                                        {
                                            // Option names are property names of SalaryColumn read
                                            // by reflection; a name that is not a property makes
                                            // prop null and the exception ends the whole copy with
                                            // the generic error.
                                            Dictionary<string, object> objForCopy = new Dictionary<string, object>();
                                            foreach (string item in Options)
                                            {
                                                var prop = objSalaryColumn.GetType().GetProperty(item);
                                                if (prop.PropertyType.BaseType == typeof(Enum))
                                                {
                                                    // SalaryColumnType values are stored as their
                                                    // StringValueAttribute string; other enums are
                                                    // stored as their integer value.
                                                    if (prop.PropertyType == typeof(SalaryColumn.SalaryColumnType))
                                                        objForCopy.Add(item, DraroTro.BO.StrEnum.StringValueAttribute.GetStringValue((SalaryColumn.SalaryColumnType)objSalaryColumn.GetType().GetProperty(item).GetValue(objSalaryColumn)));
                                                    else if (prop.PropertyType == typeof(SalaryColumn.AttachAs))
                                                    {
                                                        // A column stored as None (or raw 1000) with LoanInt
                                                        // 1 copies as loan_part 0 together with its LoanInt,
                                                        // keeping the form ValidateData produces.
                                                        if ((objSalaryColumn.loan_part == SalaryColumn.AttachAs.None || (int)objSalaryColumn.loan_part == 1000) && objSalaryColumn.LoanInt == 1)
                                                        {
                                                            objForCopy.Add("loan_part", 0);
                                                            objForCopy.Add("LoanInt", objSalaryColumn.LoanInt);
                                                        }
                                                        else
                                                        {
                                                            objForCopy.Add(item, (int)objSalaryColumn.GetType().GetProperty(item).GetValue(objSalaryColumn));
                                                        }
                                                    }
                                                    else
                                                    {
                                                        objForCopy.Add(item, (int)objSalaryColumn.GetType().GetProperty(item).GetValue(objSalaryColumn));
                                                    }
                                                }
                                                else
                                                {
                                                    objForCopy.Add(item, objSalaryColumn.GetType().GetProperty(item).GetValue(objSalaryColumn));
                                                }
                                            }
                                            // A partial update of only the chosen properties,
                                            // keyed by col_code and the target grade, followed by
                                            // a Copy log naming the source grade.
                                            objSalaryColumnDB.Save(objForCopy, objSalaryColumn.col_code, gradeId);
                                            AddLog(UserLog.UserLogMode.Copy, objSalaryColumn, fromGradeName);
                                        }
                                    }
                                }
                                else
                                    sbError.Append(" " + lstGradeName[i] + ",");
                            }
                            else
                                return "Error occured while copying column options as column code don't exist.";
                        }
                        else
                        {
                            int retVal = 0;
                            if (deleteExisting)
                            {
                                // With deleteExisting, the rows handed to Delete are the filtered
                                // source columns when codes are given, otherwise all loaded target
                                // columns. Either way each object is retargeted to the current
                                // grade first.
                                if (lstCol_Codes != null)
                                    lstSalaryColumn = lstSalaryColumns_from;
                                else
                                    lstSalaryColumn = lstSalaryColumns_to;
                                foreach (SalaryColumn objSalaryColumn in lstSalaryColumn)
                                {
                                    // The column objects are reused for every target grade, so
                                    // their grade id and name are overwritten on each pass and
                                    // keep the last grade's values afterwards.
                                    objSalaryColumn.objGrade.grade = null;
                                    objSalaryColumn.objGrade.GradeId = gradeId;
                                    objSalaryColumn.objGrade.grade = lstGradeName[i];
                                    // Delete results: 1 or more logs a delete; -1 saves the column
                                    // as a copy instead; -2 stops the whole copy with a reference
                                    // message, and grades already handled keep their changes.
                                    retVal = objSalaryColumnDB.Delete(objSalaryColumn);
                                    if (retVal >= 1)
                                    {
                                        AddLog(UserLog.UserLogMode.Delete, objSalaryColumn, fromGradeName);
                                    }
                                    if (retVal == -1)
                                    {

                                        objSalaryColumnDB.Save(objSalaryColumn);
                                        AddLog(UserLog.UserLogMode.Copy, objSalaryColumn, fromGradeName);
                                    }
                                    else if (retVal == -2)
                                    {
                                        return "Column not copied due to " + objSalaryColumn.col_name + " have reference exist.";
                                    }
                                }
                            }
                            // Each source column, retargeted to the current grade, is saved and
                            // logged as a copy; the result of Save is not checked.
                            foreach (SalaryColumn objSalaryColumn in lstSalaryColumns_from)
                            {
                                objSalaryColumn.objGrade.grade = null;
                                objSalaryColumn.objGrade.GradeId = gradeId;
                                objSalaryColumn.objGrade.grade = lstGradeName[i];
                                objSalaryColumnDB.Save(objSalaryColumn);
                                AddLog(UserLog.UserLogMode.Copy, objSalaryColumn, fromGradeName);
                                if (retVal == -1)
                                {
                                    objSalaryColumnDB.Save(objSalaryColumn);
                                    AddLog(UserLog.UserLogMode.Copy, objSalaryColumn, fromGradeName);
                                }
                            }
                        }
                        i = i + 1;
                    }
                    // Grade names collect as " G1, G2,"; the trailing comma is removed, giving
                    // "Salary head not present for G1, G2.".
                    if (sbError.Length > 0)
                        return string.Format("Salary head not present for{0}.", sbError.Remove(sbError.Length - 1, 1));
                    else
                        return "";
                }
                else
                    return "No columns setup is available";
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error occured while copying column mast.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return "Error occured while copying.";
            }
        }

        /// <summary>
        /// Returns false, with the ref ErrorMsg (which shadows the field) listing grade names, when
        /// any grade in the filters already has rows in the Pay salary structure; returns true when
        /// none does.
        /// </summary>
        public bool CheckGradesSalStruct(StandardFilters objStandardFilters, ref string ErrorMsg)
        {
            try
            {
                string sGradeName = string.Empty;
                DataTable dt = new DataTable();
                FilterAndFields _filterlist = new FilterAndFields();
                // Only the gradeid field is asked for, enough to learn which grades have pay rows.
                _filterlist.PageFieldList.Add(new PageField() { FieldName = "gradeid" });

                SalaryStructureDB objDB = new SalaryStructureDB(SalaryStructure.SalaryPayType.Pay, objSpineUserIdentity);
                dt = objDB.GetList(_filterlist);

                // Distinct grade ids that have pay rows; a null table throws and the method
                // returns false.
                List<int> lstGrade1 = dt.AsEnumerable().Select(x => Convert.ToInt32(x["GradeId"])).Distinct().ToList();

                List<int> lstfromGrd = CsharpHelper.ConvertToListInt(objStandardFilters.GradeID);
                List<string> lstfromSal = CsharpHelper.ConvertToListString(objStandardFilters.GradeName);
                // For each grade with pay rows, the name at the same position as the matching
                // filter id is appended. Example: pay grades [2, 7] with filter ids [7, 9] and
                // names [B, C] give "B, ".
                for (int i = 0; i < lstGrade1.Count; i++)
                {
                    for (int j = 0; j < lstfromGrd.Count; j++)
                    {
                        if (lstGrade1[i] == lstfromGrd[j])
                        {
                            sGradeName = sGradeName + lstfromSal[j] + ", ";
                            break;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(sGradeName))
                {
                    // Removes the final ", ", so "B, " becomes "B".
                    sGradeName = sGradeName.Substring(0, sGradeName.Length - 2);
                    ErrorMsg = "Record can not be copied because its reference exist: " + sGradeName;
                    return false;
                }
                else
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error occured while checking grade", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return false;
            }
        }

        /// <summary>
        /// Saves PrintOrder for each column in the list, keyed by the column's own grade, or with
        /// grade argument 0 for every column when CopyAllGrade is set. Writes one log entry for the
        /// whole list, taken from the first column. Returns true when at least one column was
        /// saved.
        /// </summary>
        public bool SavePayslipPrintOrder(List<SalaryColumn> lstSalaryColumn, bool CopyAllGrade)
        {
            try
            {
                bool isSave = false;
                int mGradeid = 0;
                // Rebuilds the DB object from mCompanyCode, which also replaces a provider-based
                // instance.
                objSalaryColumnDB = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);
                Dictionary<string, object> objForPrintOrder = null;
                if (lstSalaryColumn != null)
                {
                    foreach (SalaryColumn obj in lstSalaryColumn)
                    {
                        objForPrintOrder = new Dictionary<string, object>();
                        objForPrintOrder.Add("PrintOrder", obj.PrintOrder);
                        if (!CopyAllGrade)
                            mGradeid = obj.objGrade.GradeId;
                        objSalaryColumnDB.Save(objForPrintOrder, obj.col_code, mGradeid);
                        isSave = true;
                    }
                    // An empty list throws on [0]; the exception is caught and the method returns
                    // false after nothing was saved.
                    AddLogForOrder(UserLog.UserLogMode.Edit, lstSalaryColumn[0], CopyAllGrade);
                }
                return isSave;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("cannot save salary column list.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return false;
            }
        }
        /// <summary>
        /// Rewrites the PF column formula in every grade: each "v1*12/100" is replaced with the
        /// conditional expression below. It returns true when every save succeeded or nothing
        /// needed changing.
        /// </summary>
        public bool UpdatePFFormula()
        {
            try
            {
                int retVal = 0;
                objSalaryColumnDB = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);
                Dictionary<string, object> objFormula = new Dictionary<string, object>();
                SpinePayCommon.DAL.ColumnSetupDB objColumnSetupDB = new SpinePayCommon.DAL.ColumnSetupDB(mCompanyCode);
                // The PF column code comes from the column setup entry "PROV.FUND"; when that
                // entry is missing, nothing changes and the method returns true.
                ColumnSetup pfssetup = objColumnSetupDB.GetItem("PROV.FUND");
                if (pfssetup != null)
                {
                    // Fetches that code's column in every grade, so each grade's formula is
                    // updated on its own.
                    var allPFFormula = GetList(pfssetup.col_code);
                    if (allPFFormula != null && allPFFormula.Count > 0)
                    {
                        string newFormula = "if(mnth_year>=202008,v1*12/100,if(mnth_year>=202005,v1*10/100,v1*12/100))";
                        foreach (SalaryColumn obj in allPFFormula)
                        {
                            // Formulas that already contain the new expression are skipped. The
                            // expression itself contains "v1*12/100", so replacing again would
                            // nest it a second time.
                            if (!string.IsNullOrEmpty(obj.frmla) && !obj.frmla.Contains(newFormula))
                            {
                                objFormula.Clear();
                                // Example: "v1*12/100+5" becomes the new expression followed by
                                // "+5"; a formula without that text is saved unchanged.
                                objFormula.Add("frmla", obj.frmla.Replace("v1*12/100", newFormula));
                                retVal = objSalaryColumnDB.Save(objFormula, obj.col_code, obj.objGrade.GradeId);
                                if (retVal < 0)
                                    break;
                            }
                        }
                    }
                }
                // Only the last save result counts; the loop stops at the first negative result,
                // so true means no save returned below 0.
                if (retVal >= 0)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("cannot update PF formula.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return false;
            }
        }

        /// <summary>
        /// Builds a grid of column names: the first column holds codes a1 to a60, d1 to d60 and v1
        /// to v200 (320 rows), and each grade gets a column with its name for that code, or "" when
        /// the grade has no such code. The grid is returned as one dictionary per row.
        /// </summary>
        public List<Dictionary<string, object>> GetHeadReport(List<DraroTro.BO.Grade> gradeList)
        {
            try
            {
                DataTable dt = new DataTable();
                // Columns are keyed by grade name, so two grades with the same name make
                // Columns.Add throw and the report comes back null.
                dt.Columns.Add("col_code", typeof(string)).DefaultValue = "";
                dt.Columns["col_code"].ReadOnly = false;
                int Colidx = 0;
                int rowIndex = 0;
                int Rowidx = 0;
                string colName = "";

                foreach (DraroTro.BO.Grade objClass in gradeList)
                {

                    dt.Columns.Add(objClass.grade, typeof(string)).DefaultValue = "";
                    dt.Columns[objClass.grade].ReadOnly = false;
                }

                // All columns of all grades are loaded once and searched for every cell; a null
                // list causes an exception, and the report returns null.
                List<SalaryColumn> lstSalaryColumn = GetList();
                #region 1 to 60

                // Allowance rows a1 to a60. Rowidx runs through all three loops, so deduction rows
                // start at index 60 and variable rows at 120.
                for (int i = 0; i < 60; i++)
                {
                    dt.Rows.Add(new object[] { });
                    rowIndex = i + 1;
                    Colidx = 1;
                    dt.Rows[Rowidx][0] = string.Format("a{0}", rowIndex);
                    foreach (DraroTro.BO.Grade objClass in gradeList)
                    {
                        // For example, the cell for row "a3" under grade 5 is the col_name of the
                        // column with code "a3" in grade 5.
                        colName = lstSalaryColumn.Where(x => x.col_code == ("a" + rowIndex) && x.objGrade.GradeId == objClass.GradeId).Select(x => x.col_name).FirstOrDefault();
                        dt.Rows[Rowidx][Colidx] = colName == null ? "" : colName;
                        Colidx = Colidx + 1;
                    }
                    Rowidx = Rowidx + 1;
                }
                #endregion
                for (int i = 0; i < 60; i++)
                {
                    dt.Rows.Add(new object[] { });
                    rowIndex = i + 1;
                    Colidx = 1;
                    dt.Rows[Rowidx][0] = string.Format("d{0}", rowIndex);
                    foreach (DraroTro.BO.Grade objClass in gradeList)
                    {
                        colName = lstSalaryColumn.Where(x => x.col_code == ("d" + rowIndex) && x.objGrade.GradeId == objClass.GradeId).Select(x => x.col_name).FirstOrDefault();
                        dt.Rows[Rowidx][Colidx] = colName == null ? "" : colName;
                        Colidx = Colidx + 1;
                    }
                    Rowidx = Rowidx + 1;
                }
                // Variables get 200 rows, against 60 each for allowances and deductions.
                for (int i = 0; i < 200; i++)
                {
                    dt.Rows.Add(new object[] { });
                    rowIndex = i + 1;
                    Colidx = 1;
                    dt.Rows[Rowidx][0] = string.Format("v{0}", rowIndex);
                    foreach (DraroTro.BO.Grade objClass in gradeList)
                    {
                        colName = lstSalaryColumn.Where(x => x.col_code == ("v" + rowIndex) && x.objGrade.GradeId == objClass.GradeId).Select(x => x.col_name).FirstOrDefault();
                        dt.Rows[Rowidx][Colidx] = colName == null ? "" : colName;
                        Colidx = Colidx + 1;
                    }
                    Rowidx = Rowidx + 1;
                }
               
                return GetTable(dt);
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("cannot get Head Report", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }

        /// <summary>
        /// Stores the deduction priority order for a grade through SalaryColumnDB.SetDedPriority
        /// and logs it when the DB reports success.
        /// </summary>
        public bool SetDedPriority(int GradeId, string[] DedOrder)
        {
            try
            {
                bool Ret = false;
                objSalaryColumnDB = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);
                Ret = objSalaryColumnDB.SetDedPriority(GradeId, DedOrder);
                if(Ret == true)
                {
                    GradeManager objGrdMst = new GradeManager(objSpineUserIdentity);
                    Grade ObjGrade = objGrdMst.GetItem(GradeId);
                    // The grade name comes from GradeManager. When that lookup or the log write
                    // throws, the catch returns false even though the priority order was already
                    // saved.
                    AddLogForPrioDed("Deduction priority order apply for grade: " + ObjGrade.grade, UserLog.UserLogMode.Edit);
                }
                return Ret;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error occured while updating Deduction priority", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return false;
            }

        }

        /// <summary>
        /// Turns each DataRow into a dictionary keyed by column name, with columns in table order;
        /// a null table gives null.
        /// </summary>
        List<Dictionary<string, object>> GetTable(DataTable dt)
        {
            if (dt == null)
                return null;

            List<Dictionary<string, object>>
            lstRows = new List<Dictionary<string, object>>();
            Dictionary<string, object> dictRow = new Dictionary<string, object>();
            List<string> columns = new List<string>();
            foreach (DataColumn dc in dt.Columns)
            {
                columns.Add(dc.ColumnName);
            }
            foreach (DataRow dr in dt.Rows)
            {
                dictRow = new Dictionary<string, object>();
                foreach (string col in columns)
                {
                    dictRow.Add(col, dr[col]);
                }
                lstRows.Add(dictRow);
            }
            return lstRows;
        }

        /// <summary>
        /// Saves TlyColName for each listed column in one grade, stopping at the first result of 0
        /// or less. Returns "" when the last result is 1 or more, SaveError otherwise, and null on
        /// an exception.
        /// </summary>
        public string Save(List<SalaryColumn> lstSalaryColumn, int gradeId)
        {
            try
            {
                Dictionary<string, object> newVals = null;
                foreach (SalaryColumn obj in lstSalaryColumn)
                {
                    newVals = new Dictionary<string, object>();
                    // A null TlyColName is stored as "" and also written back to the object.
                    obj.TlyColName = Convert.ToString(obj.TlyColName ?? "");
                    newVals.Add("TlyColName", obj.TlyColName);
                    retVal = objSalaryColumnDB.Save(newVals, obj.col_code, gradeId);
                    if (retVal <= 0)
                        break;
                }
                // With an empty list the loop does not run, so the result depends on the shared
                // retVal field from an earlier call: 0 on a new manager, giving SaveError.
                if (retVal >= 1)
                    return "";
                else
                    return SylaTec.Properties.Resources.SaveError;
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save salary column data.", ex, callingClass, ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }

        /// <summary>
        /// Lists salary heads as reported by SalaryColumnDB.GetInvalidSalaryHead, after rebuilding
        /// the DB object from mCompanyCode; returns null on error.
        /// </summary>
        public List<SalaryColumn> GetInvalidSalaryHead()
        {
            try
            {
                objSalaryColumnDB = new SalaryColumnDB(mCompanyCode, objSpineUserIdentity);
                return objSalaryColumnDB.GetInvalidSalaryHead();
            }
            catch (Exception ex)
            {
                Type callingClass = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error occured fetching invalid salary head list",ex, callingClass,ExceptionHandler.ExceptionType.ExceptionHandler);
                return null;
            }
        }

        /// <summary>
        /// Writes one log entry with the given text under MODULENAME. Exceptions are rethrown, so
        /// SetDedPriority's catch handles them; objUserPageDB is created but not read.
        /// </summary>
        private void AddLogForPrioDed(string msg, UserLog.UserLogMode pAction)
        {
            try
            {
                SpinePayCommon.DAL.UserPageDB objUserPageDB = new SpinePayCommon.DAL.UserPageDB(mCompanyCode);
                string pageId = SalaryColumnManager.MODULENAME;

                SpinePayCommon.BO.UserLog objUserLog = new SpinePayCommon.BO.UserLog();
                objUserLog.UserId = objSpineUserIdentity.UserId;
                objUserLog.EntryTime = System.DateTime.Now;
                objUserLog.ModuleId = pageId;
                objUserLog.ActionId = (byte)pAction;
                objUserLog.EntryBy = 1;

                objUserLog.Remarks = msg;

                UserLogManager objUserLogMgr = new UserLogManager(objSpineUserIdentity);
                objUserLogMgr.Save(objUserLog);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
