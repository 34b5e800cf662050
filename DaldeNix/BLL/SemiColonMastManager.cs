/*
 * Wraps SemiColonMastDB for records keyed by grade and sum code: it validates and saves them,
 * deletes, fetches, checks existence, copies one grade's records to other grades, and writes a
 * user-log entry for changes. The constructor decrypts the company code and builds the data-access
 * object. The methods then share the fields retVal, ErrorMsg, Remark and objSemiColonMastDB across
 * calls. Save runs ValidateData before the database save, and validation may rewrite obj.col_code
 * through the formula check. Most public methods catch exceptions, log them through
 * ExceptionHandler and return an error string or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using FarPoint.Mvc.Spread;
using DaldeNix.DAL;
using SylaTec;
using SpinePayCommon.BO;
using SpinePayCommon.DAL;
using DraroTro.BO;
using DraroTro.BO.Salary;
using DraroTro.BO.Salary.ListView;
using static DraroTro.BO.Salary.SalaryStructure;
using DraroTro.BLL;
using System.Linq;

namespace DaldeNix.BLL
{
    public class SemiColonMastManager
    {
        /// <summary>
        /// Identity of the current user; it supplies the encrypted company code, the user id
        /// written to log entries, and is passed on to the DB and other managers.
        /// </summary>
        private SpineUserIdentity objSpineUserIdentity;
        /// <summary>
        /// Type name passed to Type.GetType in the catch blocks so logged exceptions are tagged
        /// with a type.
        /// </summary>
        private const string MYNAMESPACE = "DraroTro.BLL.SemiColonMastManager";
        /// <summary>
        /// Data-access object created in the constructor; CopySumVariable and
        /// GetList(List&lt;int&gt;) replace it with a fresh instance, and later calls on this
        /// manager use that latest instance.
        /// </summary>
        private SemiColonMastDB objSemiColonMastDB = null;
        /// <summary>
        /// Filled by ValidateData, partly through the ref parameters of the Validate helpers, and
        /// returned by Save as the reason nothing was saved.
        /// </summary>
        private string ErrorMsg = "";
        /// <summary>
        /// Result of the last database Save or Delete; Save and Delete treat 1 or more as success.
        /// </summary>
        private int retVal = 0;
        public static string MODULENAME = "SumVariables";
        /// <summary>
        /// Plain company code decrypted once in the constructor and passed to every DB class
        /// created here.
        /// </summary>
        private string mCompanyCode = string.Empty;
        /// <summary>
        /// Text of the most recent log remark; rebuilt before each AddLog call.
        /// </summary>
        string Remark = string.Empty;
        public SemiColonMastManager(SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The company code on the identity is encrypted, so it is decrypted with the hash key
            // before any database access.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objSemiColonMastDB = new SemiColonMastDB(mCompanyCode,objSpineUserIdentity);
        }
        /// <summary>
        /// Returns an empty string on success, otherwise a message: ErrorMsg when validation set
        /// one, or the generic save error.
        /// </summary>
        public string Save(FpSpread sp,SemiColonMast obj, List<PageField> lstPageField, bool IsImport = false)
        {
            bool IsNew = false;
            try
            {
                retVal = 0;
                if (ValidateData(sp, obj, lstPageField))
                {
                    // CheckDataExist returns true when the grade and sum code already exist, so at
                    // the AddLog call below an existing record is logged as EDIT and a missing one
                    // as NEW.
                    IsNew = objSemiColonMastDB.CheckDataExist(obj);
                    retVal = objSemiColonMastDB.Save(obj);
                }
                // retVal is a field reset at the start of each call, so when validation fails it
                // stays zero; only ErrorMsg being set tells the caller why nothing was saved.
                if (retVal >= 1)
                {
                    // FieldCaption needs entries for both "grade" and "col_code" in lstPageField;
                    // if one is missing, the exception is caught below and the call returns
                    // SaveError even though the row was already written.
                    Remark = FieldCaption(lstPageField, "grade") + "- " + obj.objGrade.grade + ", " + FieldCaption(lstPageField, "col_code") + "- " + obj.SumCode;
                    AddLog((!IsNew ? UserLog.UserLogMode.NEW : UserLog.UserLogMode.EDIT), Remark);
                    return "";
                }
                else
                {
                    // An empty ErrorMsg here means validation passed but the database save
                    // returned less than 1.
                    if (ErrorMsg == String.Empty)
                        return SylaTec.Properties.Resources.SaveError;
                    else
                        return ErrorMsg;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown from validation captions or logging, is
                // logged and turned into the generic save error.
                Type ErrType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot save SemiColon master.", ex, ErrType, ExceptionHandler.ExceptionType.CUSTOM);
                return SylaTec.Properties.Resources.SaveError;
            }
        }
        /// <summary>
        /// Deletes one record and, on success, logs it; returns an empty string or the delete error
        /// message.
        /// </summary>
        public string Delete(SemiColonMast obj)
        {
            try
            {
                retVal = objSemiColonMastDB.Delete(obj);
                if (retVal >= 1)
                {
                    PageFieldDB objPageFieldDB = new PageFieldDB(mCompanyCode);
                    // The caller passes no captions here, so they are loaded from the
                    // "SemiCol_Mast" page-field list to build the remark.
                    List<PageField> lstPageField = objPageFieldDB.GetList("SemiCol_Mast", false, false);
                    Remark = FieldCaption(lstPageField, "grade") + "- " + obj.objGrade.grade + ", " + FieldCaption(lstPageField, "col_code") + "- " + obj.SumCode;
                    AddLog(UserLog.UserLogMode.DELETE, Remark);
                    return "";
                }
                else
                    return SylaTec.Properties.Resources.DeleteError;
            }
            catch (Exception ex)
            {
                Type ErrType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot delete SemiColonMast.", ex, ErrType, ExceptionHandler.ExceptionType.CUSTOM);
                return SylaTec.Properties.Resources.DeleteError;
            }
        }
        /// <summary>
        /// Returns the record for the given sum code and grade; null is returned after a caught
        /// exception.
        /// </summary>
        public SemiColonMast GetItem(string SumCode, int gradeId)
        {
            SemiColonMast obj1 = null;
            try
            {
               obj1 = objSemiColonMastDB.GetItem(SumCode, gradeId);
               return obj1;
            }
            catch (Exception ex)
            {
                Type ErrType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SemiColonMast record.", ex, ErrType, ExceptionHandler.ExceptionType.CUSTOM);
                return null;
            }
        }
        /// <summary>
        /// Builds a probe object holding only the grade id and sum code, and asks the database
        /// whether that pair already exists; exceptions are not caught here.
        /// </summary>
        public bool IsSemiColonMastExist(int GradeId, string SumCode)
        {
            var obj1 = new SemiColonMast();
            obj1.objGrade.GradeId = GradeId;
            obj1.SumCode = SumCode;

            return objSemiColonMastDB.CheckDataExist(obj1);
        }
     
        /// <summary>
        /// Copies the records of the source grade (objSingleSelection.Sngl_GradeID), optionally
        /// limited to ColCodes, to every grade in objStandardFilters.GradeID. With deleteExisting,
        /// the current records of all target grades are deleted first.
        /// </summary>
        public string CopySumVariable(SingleSelection objSingleSelection, StandardFilters objStandardFilters, bool deleteExisting, string[] ColCodes)
        {
            try
            {
                var ErrorMsgNotCopied = new StringBuilder();
                int retValLogs = 0;
                string ColVariableCode = string.Empty;
                objSemiColonMastDB = new SemiColonMastDB(mCompanyCode, objSpineUserIdentity);
                // lstGradeID and lstGradeName are read by the same index in the loop, so the name
                // at position i must belong to the id at position i. A shorter name list throws,
                // and the catch below returns the copy error.
                List<int> lstGradeID = CsharpHelper.ConvertToListInt(objStandardFilters.GradeID);
                List<string> lstGradeName = CsharpHelper.ConvertToListString(objStandardFilters.GradeName);
                if (ColCodes != null && ColCodes.Length > 0)
                    ColVariableCode = CsharpHelper.ConvertToSingleQuoteString(ColCodes.ToList());
                // These are the source records that get copied, not records to delete.
                var lstDeleteselected = GetList(Convert.ToInt32(objSingleSelection.Sngl_GradeID), ColVariableCode);

                // The existing records of all target grades are fetched together, before any
                // deletion.
                List<SemiColonMast> _lstSemiColonMast = GetList(lstGradeID);
                // GetList returns null after a caught exception, in which case nothing is copied.
                if (lstDeleteselected != null)
                {
                    for (int i = 0; i < lstGradeID.Count; i++)
                    {
                        //No need to validate if mast is exist we are deleting all and recreating
                        if (deleteExisting && _lstSemiColonMast != null && i == 0)
                        {
                            foreach (var item in _lstSemiColonMast)
                            {
                                retValLogs = objSemiColonMastDB.Delete(item);
                                if (retValLogs >= 1)
                                {
                                    Remark = item.objGrade.grade + "," + item.SumCode;
                                    AddLog(UserLog.UserLogMode.DELETE, Remark);
                                }
                            }
                        }
                        // The same source objects are re-pointed at the current target grade and
                        // saved again on each pass, so each Save writes a copy for grade
                        // lstGradeID[i].
                        foreach (var item in lstDeleteselected)
                        {
                            item.objGrade.GradeId = lstGradeID[i];
                            item.objGrade.grade = lstGradeName[i];
                            retValLogs = objSemiColonMastDB.Save(item);
                            // Here a return of 0 still counts as copied and is logged; only a
                            // negative result adds the grade to the not-copied list.
                            if (retValLogs >= 0)
                            {
                                Remark = "From " + objSingleSelection.Sngl_GradeName + " to " + item.objGrade.grade + " for sum code " + item.SumCode + ".";
                                AddLog(UserLog.UserLogMode.COPY, Remark);
                            }
                            else
                                ErrorMsgNotCopied.Append(" " + item.objGrade.grade + ",");
                        }
                    }
                    if (ErrorMsgNotCopied.Length > 0)
                        return "summary variable not copy for" + ErrorMsgNotCopied.Remove(ErrorMsgNotCopied.Length - 1, 1) + ".";
                    else
                        return "";
                }
                else
                    return "No summary variable is available";
            }
            catch (Exception ex)
            {
                Type ErrType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Error occured while copying semicolon mast.", ex, ErrType, ExceptionHandler.ExceptionType.CUSTOM);
                return "Error occured while copying.";
            }
        }

        /// <summary>
        /// Calls the DB list with grade id 0 and an empty code filter.
        /// </summary>
        public List<SemiColonMast> GetList()
        {
            try
            {
                return objSemiColonMastDB.GetList(0, "");
            }
            catch (Exception ex)
            {
                Type ErrType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SemiColonMast list.", ex, ErrType, ExceptionHandler.ExceptionType.CUSTOM);
                return null;
            }
        }
        /// <summary>
        /// Replaces the shared DB object with a fresh instance before querying the records of the
        /// given grades.
        /// </summary>
        public List<SemiColonMast> GetList(List<int> Grade) 
        {
            try
            {
                objSemiColonMastDB = new SemiColonMastDB(mCompanyCode, objSpineUserIdentity);
                var results = objSemiColonMastDB.GetList(Grade);
                return objSemiColonMastDB.GetList(Grade);
            }
            catch (Exception ex)
            {
                Type ErrType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SemiColonMast list.", ex, ErrType, ExceptionHandler.ExceptionType.CUSTOM);
                return null;
            }
        }
        /// <summary>
        /// Returns the list-view rows from the DB layer, or null after a caught exception.
        /// </summary>
        public List<SemiColonMastListView> GetListData()
        {
            try
            {
                return objSemiColonMastDB.GetListData();
            }
            catch (Exception ex)
            {
                Type ErrType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SemiColonMast list.", ex, ErrType, ExceptionHandler.ExceptionType.CUSTOM);
                return null;
            }
        }
        /// <summary>
        /// Records of one grade, optionally limited by a quoted code list such as the one built in
        /// CopySumVariable.
        /// </summary>
        public List<SemiColonMast> GetList(int gradeId, string sumColCodes = "")
        {
            try
            {
                return objSemiColonMastDB.GetList(gradeId, sumColCodes);
            }
            catch (Exception ex)
            {
                Type ErrType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch SemiColonMast list.", ex, ErrType, ExceptionHandler.ExceptionType.CUSTOM);
                return null;
            }
        }
        /// <summary>
        /// First stage: an else-if chain that stops at the first failure, checking in order the
        /// grade, col_code, the flag conflict, and the fields allowed with each flag. Only when
        /// that stage passes does the second stage check col_code again, run the regex check and
        /// run the formula check.
        /// </summary>
        private bool ValidateData(FpSpread sp,SemiColonMast obj, List<PageField> lstPageField)
        {
            try
            {
                bool noErr = true;
                // Unanchored, so it matches an "s" followed by 1 to 60 anywhere in the text.
                // Example: "gross+s7" matches through "s7", "s75" matches through "s7", but "s0"
                // does not match.
                string regexConditionString = "s([1-9]|[1-5][0-9]|60)";
                Regex _regexCondition = new Regex(regexConditionString);
                if (!Validate.InputInteger(obj.objGrade.GradeId, ref ErrorMsg, true))
                {
                    noErr = false;
                    ErrorMsg = FieldCaption(lstPageField, "grade") + ErrorMsg;
                }
                else if (!Validate.InputString(obj.col_code, ref ErrorMsg, true, false, true, 255))
                {
                    noErr = false;
                    ErrorMsg = FieldCaption(lstPageField, "col_code") + ErrorMsg;
                }
                else if (obj.ExecCurrentMnth != 0 && obj.PrevMonthFlag != 0)
                {
                    noErr = false;
                    ErrorMsg = SylaTec.Properties.Resources.ValidateSelect;
                    ErrorMsg = ErrorMsg.Replace("<FIELDNAME1>", FieldCaption(lstPageField, "ExecCurrentMnth"));
                    ErrorMsg = ErrorMsg.Replace("<FIELDNAME2>", FieldCaption(lstPageField, "PrevMonthFlag"));
                }
                else if (obj.ExecCurrentMnth != 0)
                {
                    if (!Validate.InputString(obj.GroupSum, ref ErrorMsg))
                    {
                        noErr = false;
                        ErrorMsg = FieldCaption(lstPageField, "GroupSum") + ErrorMsg;
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(obj.AppCurrMonths))
                        {
                            noErr = false;
                            ErrorMsg = SylaTec.Properties.Resources.ValidateSelectWithExecute;
                            ErrorMsg = ErrorMsg.Replace("<FIELDNAME1>", FieldCaption(lstPageField, "AppCurrMonths"));
                            ErrorMsg = ErrorMsg.Replace("<FIELDNAME2>", FieldCaption(lstPageField, "ExecCurrentMnth"));
                        }
                        else if (!String.IsNullOrEmpty(obj.AppPastMonths))
                        {
                            noErr = false;
                            ErrorMsg = SylaTec.Properties.Resources.ValidateSelectWithExecute;
                            ErrorMsg = ErrorMsg.Replace("<FIELDNAME1>", FieldCaption(lstPageField, "AppPastMonths"));
                            ErrorMsg = ErrorMsg.Replace("<FIELDNAME2>", FieldCaption(lstPageField, "ExecCurrentMnth"));
                        }
                        else if (!String.IsNullOrEmpty(obj.ExecMonths))
                        {
                            noErr = false;
                            ErrorMsg = SylaTec.Properties.Resources.ValidateSelectWithExecute;
                            ErrorMsg = ErrorMsg.Replace("<FIELDNAME1>", FieldCaption(lstPageField, "ppa_mh"));
                            ErrorMsg = ErrorMsg.Replace("<FIELDNAME2>", FieldCaption(lstPageField, "ExecCurrentMnth"));
                        }
                    }
                }
                else if (obj.PrevMonthFlag != 0)
                {
                    if (!String.IsNullOrEmpty(obj.GroupSum))
                    {
                        noErr = false;
                        ErrorMsg = SylaTec.Properties.Resources.ValidateSelectWithExecute;
                        ErrorMsg = ErrorMsg.Replace("<FIELDNAME1>", FieldCaption(lstPageField, "GroupSum"));
                        ErrorMsg = ErrorMsg.Replace("<FIELDNAME2>", FieldCaption(lstPageField, "PrevMonthFlag"));
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(obj.AppCurrMonths))
                        {
                            noErr = false;
                            ErrorMsg = SylaTec.Properties.Resources.ValidateSelectWithExecute;
                            ErrorMsg = ErrorMsg.Replace("<FIELDNAME1>", FieldCaption(lstPageField, "AppCurrMonths"));
                            ErrorMsg = ErrorMsg.Replace("<FIELDNAME2>", FieldCaption(lstPageField, "PrevMonthFlag"));
                        }
                        else if (!String.IsNullOrEmpty(obj.AppPastMonths))
                        {
                            noErr = false;
                            ErrorMsg = SylaTec.Properties.Resources.ValidateSelectWithExecute;
                            ErrorMsg = ErrorMsg.Replace("<FIELDNAME1>", FieldCaption(lstPageField, "AppPastMonths"));
                            ErrorMsg = ErrorMsg.Replace("<FIELDNAME2>", FieldCaption(lstPageField, "PrevMonthFlag"));
                        }
                    }
                }
                else if (obj.ExecCurrentMnth == 0 && obj.PrevMonthFlag == 0)
                {
                    if (!String.IsNullOrEmpty(obj.GroupSum))
                    {
                        noErr = false;
                        ErrorMsg = "group_sum is selected, should cal_mh be selected ?"; ;
                    }
                }
                if (noErr)
                {
                    if (!Validate.InputString(obj.col_code, ref ErrorMsg, true, false, true, 500))
                    {
                        noErr = false;
                        ErrorMsg = FieldCaption(lstPageField, "col_code") + ErrorMsg;
                    }
                    else if (_regexCondition.IsMatch(obj.col_code.ToLower()))
                    {
                        noErr = false;
                        ErrorMsg = FieldCaption(lstPageField, "col_code") + " should not contain summary variable.";
                    }

                    // This try block is outside the else-if chain above, so the formula check runs
                    // even when the length or regex check failed, and it may replace that
                    // ErrorMsg.
                    try
                    {
                        string formula = obj.col_code;
                        SalaryStructureManager objStruct = new SalaryStructureManager(SalaryPayType.GENERAL, objSpineUserIdentity);
                        // IsValidFormula checks the formula against the spread and sum code under
                        // the GENERAL pay type and can rewrite the formula through its ref
                        // parameter.
                        if (!objStruct.IsValidFormula(sp, obj.SumCode, ref formula, ref ErrorMsg)) 
                            {
                            noErr = false;
                            ErrorMsg = FieldCaption(lstPageField, "col_code") + " is not valid. " + ErrorMsg;
                        }
                        // The formula returned by IsValidFormula is written back even when it is
                        // invalid, so a saved record holds that rewritten form.
                        obj.col_code = formula;
                    }
                    catch (Exception ex)
                    {
                        noErr = false;
                        ErrorMsg = FieldCaption(lstPageField, "col_code") + " is not valid.";
                    }
                }
                return noErr;
            }
            catch (Exception ex)
            {
                Type ErrType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Validation failed for SemiColonMast.", ex, ErrType, ExceptionHandler.ExceptionType.CUSTOM);
                ErrorMsg = " failed to validate!";
                return false;
            }
        }
        /// <summary>
        /// Returns the caption of the first page field whose FieldName matches exactly. With no
        /// match, FirstOrDefault yields null and the property access throws NullReferenceException.
        /// </summary>
        public string FieldCaption(List<PageField> lstPageField, string fieldName)
        {
            return lstPageField.Where(a => a.FieldName == fieldName).FirstOrDefault().FieldCaption;
        }

        /// <summary>
        /// Builds a user-log entry for the current user and returns true when UserLogManager.Save
        /// returns an empty string.
        /// </summary>
        private bool AddLog(UserLog.UserLogMode pAction, string pRemark)
        {
            UserPageDB obj = new UserPageDB(this.mCompanyCode);
            UserLog obj1 = new UserLog();
            obj1.UserId = objSpineUserIdentity.UserId;
            obj1.EntryTime = DateTime.Now;
            // The page header of "semicol_mast" serves as the module id and also prefixes the
            // remark text.
            obj1.ModuleId = obj.GetPageHeader("semicol_mast");
            obj1.ActionId = (byte)pAction;
            // Modes other than the five listed leave Remarks unset.
            if (pAction == UserLog.UserLogMode.NEW)
                obj1.Remarks = obj1.ModuleId + " new record added: " + pRemark;
            else if (pAction == UserLog.UserLogMode.EDIT)
                obj1.Remarks = obj1.ModuleId + " record edited: " + pRemark;
            else if (pAction == UserLog.UserLogMode.DELETE)
                obj1.Remarks = obj1.ModuleId + " record deleted: " + pRemark;
            else if (pAction == UserLog.UserLogMode.VIEW)
                obj1.Remarks = obj1.ModuleId + " record viewed: " + pRemark;
            else if (pAction == UserLog.UserLogMode.COPY)
                obj1.Remarks = obj1.ModuleId + " record copied : " + pRemark;
            
            SpinePayCommon.BLL.UserLogManager obj2 = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);
            if (obj2.Save(obj1) == String.Empty)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Loads captions for eight employee-info fields of module "empinfo"; failures are logged
        /// as MINOR and return null.
        /// </summary>
        public List<PageField> GetFieldCaption()
        {
            try
            {
                PageFieldDB objPageFieldDB = new PageFieldDB(mCompanyCode);
                List<PageField> lstPageField = new List<PageField>();
                List<string> modulename = new List<string>();
                List<string> FieldName = new List<string>();
                modulename.Add("empinfo");
                FieldName.Add("GradeId");
                FieldName.Add("BranchId");
                FieldName.Add("DeptId");
                FieldName.Add("DivisionId");
                FieldName.Add("UnitId");
                FieldName.Add("CategoryId");
                FieldName.Add("GroupId");
                FieldName.Add("emp_name");
                lstPageField = objPageFieldDB.GetList(modulename, FieldName, false, false);
                return lstPageField;
            }
            catch (Exception ex)
            {
                Type ErrType = Type.GetType(MYNAMESPACE);
                ExceptionHandler.ExceptionLog("Cannot fetch FieldCaption.", ex, ErrType, ExceptionHandler.ExceptionType.MINOR);
                return null;
            }
        }
    }
}
