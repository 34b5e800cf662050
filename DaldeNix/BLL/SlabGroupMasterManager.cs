/*
 * Validates, saves, deletes and reads slab group records, and writes a user-log entry after each
 * successful insert, update or delete. Save runs ValidateData first. ValidateData checks the input
 * fields, then checks that every selected grade has the target salary column, that no existing
 * slab for the same month-year, state, grade and column clashes, and that the chosen calc_on
 * variables exist for each grade. NewMaharashtraSlab follows a separate path: for one state and a
 * set of grades it creates a fixed four-band slab set with fixed month values, plus a slab group
 * when none exists. Both paths share the DB object and the message fields held on the instance.
 */
using System;
using System.Data;
using System.Reflection;
using System.Collections.Generic;
using DraroTro.BO;
using DraroTro.DAL;
using SylaTec;
using System.Linq;
using DraroTro.BO.Salary;
using DraroTro.BLL;
using DaldeNix.DAL;

namespace DaldeNix.BLL
{
    public class SlabGroupMasterManager
    {
        #region Variables declaration
        /// <summary>
        /// User identity kept from the constructor; it supplies the company code, the user id for
        /// log entries, and the context for every manager this class creates.
        /// </summary>
        private SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity;
        const string MYNAMESPACE = "DraroTro.BLL.SlabGroupMasterManager";
        /// <summary>
        /// Data-access object built once in the constructor with the decrypted company code; every
        /// public method goes through it.
        /// </summary>
        SlabGroupMasterDB objSlabGroupMasterDB = null;
        /// <summary>
        /// Holds the last validation message. ValidateData sets it and Save returns it, so its
        /// value carries over between calls on the same instance.
        /// </summary>
        string ErrorMsg = "";
        /// <summary>
        /// Row count returned by the last DB save or delete; Save and Delete treat any value of 1
        /// or more as success.
        /// </summary>
        int retVal = 0;
        string mCompanyCode = string.Empty;
        /// <summary>
        /// Log text built by Save, Delete and NewMaharashtraSlab just before each AddLog call.
        /// </summary>
        string remark = string.Empty;
        #endregion

        #region Constructor
        /// <summary>
        //  Stub Constructor
        /// </summary>
        public SlabGroupMasterManager(SpinePayCommon.BO.SpineUserIdentity objSpineUserIdentity)
        {
            this.objSpineUserIdentity = objSpineUserIdentity;
            // The identity holds the company code in encrypted form; it is decrypted with a key
            // from GlobalFunctions, and the plain value is passed to every DB-layer object this
            // class creates.
            mCompanyCode = GlobalFunctions.SpineDecrypt(GlobalFunctions.getHashKey(GlobalFunctions._DOTNETCOSNT), objSpineUserIdentity.CompanyCode);
            objSlabGroupMasterDB = new SlabGroupMasterDB(mCompanyCode, objSpineUserIdentity);
        }
        #endregion

        #region Public functions
        /// <summary>
        /// It calls <c>ValidateData</c> to validate given slab group master data. 
        /// On validation pass, if passed slab group master-id is 0 it inserts new slab group master
        /// otherwise updates existing record.
        /// </summary>
        /// <param name="obj">
        /// Slab group master business object(<c>SlabGroupMaster</c>) populated with data by user.</param>
        /// <returns>Returns string type variable.
        /// It returns blank message variable on successful validation and save.
        /// </returns>
        public string Save(SlabGroupMaster obj, List<SpinePayCommon.BO.PageField> lstPageField)
        {
            try
            {
                // Keeps the id as it was before the save, so the log can tell an insert (0) from
                // an update (any other id).
                int mode = 0;
                retVal = 0;

                // When validation fails, Save is not called and retVal stays at the 0 set above.
                if (ValidateData(obj, lstPageField))
                {
                    // Read before objSlabGroupMasterDB.Save runs, so the insert/update choice is
                    // not affected by anything that call does to obj.
                    mode = obj.SlabGroupId;
                    retVal = objSlabGroupMasterDB.Save(obj);
                }

                // Success path: the remark combines the page's captions for name and year with the
                // formatted month-year, then goes to the user log.
                if (retVal >= 1)
                {
                    remark = "for " + FieldCaption(lstPageField, "SlabGroupName") + ": " + obj.SlabGroupName + ", " +
                            FieldCaption(lstPageField, "year_1") + ": " + CommonFunctions.GetMonthYearName(obj.mnth, obj.year, "MMM");
                    AddLog(mode == 0 ? SpinePayCommon.BO.UserLog.UserLogMode.Insert : SpinePayCommon.BO.UserLog.UserLogMode.Update,remark );
                    return "";
                }
                else
                {
                    // A DB save that returns 0 after passing validation leaves ErrorMsg as
                    // validation left it; an empty message falls back to the generic save-error
                    // resource.
                    if (ErrorMsg == string.Empty)
                        return SylaTec.Properties.Resources.SaveError;
                    else
                        return ErrorMsg;
                }
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot save SlabGroup master.", ex, MethodBase, ExceptionHandler.ExceptionType.Log);
                return SylaTec.Properties.Resources.SaveError;
            }
        }

        /// <summary>
        /// It deletes the given slab group master record.
        /// </summary>
        /// <param name="obj">
        /// Slab group master business object(<c>SlabGroupMaster</c>) populated with data by user.</param>
        /// <returns>Returns string type variable.
        /// It returns blank message variable on successful delete.
        /// </returns>
        public string Delete(SlabGroupMaster obj, List<SpinePayCommon.BO.PageField> lstPageField)
        {
            try
            {
                // No validation runs before the delete; the result depends only on the DB layer's
                // row count.
                retVal = objSlabGroupMasterDB.Delete(obj);
                if (retVal >= 1)
                {
                    remark = "for " + FieldCaption(lstPageField, "SlabGroupName") + ": " + obj.SlabGroupName + ", " +
                            FieldCaption(lstPageField, "year_1") + ": " + CommonFunctions.GetMonthYearName(obj.mnth, obj.year, "MMM");
                    AddLog(SpinePayCommon.BO.UserLog.UserLogMode.Delete, remark);
                    return "";
                }
                else
                {
                    return SylaTec.Properties.Resources.DeleteError;
                }
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot delete SlabGroup master.", ex, MethodBase, ExceptionHandler.ExceptionType.Log);
                return SylaTec.Properties.Resources.DeleteError;
            }
        }

        /// <summary>
        /// It fetches slab group master record as per provided Id.
        /// </summary>
        /// <param name="SlabGroupId">Id of slab group record to be fetched.</param>
        /// <returns>Returns slab group master business object</returns>
        public SlabGroupMaster GetItem(int SlabGroupId)
        {
            try
            {
                // An exception is logged and turned into a null return, so callers must handle
                // null both for "not found" and for a failed read.
                return objSlabGroupMasterDB.GetItem(SlabGroupId);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch SlabGroupMaster.", ex, MethodBase, ExceptionHandler.ExceptionType.Log);
                return null;
            }
        }

        /// <summary>
        /// It fetches slab group master record list.
        /// </summary>
        /// <returns>Returns list containing slab group master business object.</returns>
        public List<SlabGroupMaster> GetList()
        {
            try
            {
                // As with GetItem, a failure is logged and returns null rather than an empty list.
                return objSlabGroupMasterDB.GetList();
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot fetch SlabGroupMaster list.", ex, MethodBase, ExceptionHandler.ExceptionType.Log);
                return null;
            }
        }
        #endregion

        #region Private functions

        /// <summary>
        /// It validates given slab group master object before saving.
        /// </summary>
        /// <param name="obj">Slab group master business object</param>
        /// <returns>Returns false if any validation failed otherwise true.</returns>
        private bool ValidateData(SlabGroupMaster obj, List<SpinePayCommon.BO.PageField> lstPageField)
        {
            try
            {
                // Starts true and stays true only if no check below clears it. The else-if chain
                // stops at the first failing field check, so ErrorMsg describes only one problem.
                bool flag = true;

                // Month, year, name, state ids and grade ids are required (last argument true);
                // the description check passes no such flag. Each failure puts the page's field
                // caption in front of the message returned by the validator.
                if (!SylaTec.Validate.InputInteger(obj.mnth, ref ErrorMsg, true))
                {
                    flag = false;
                    ErrorMsg = FieldCaption(lstPageField, "mnth") + " " + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputInteger(obj.year, ref ErrorMsg, true))
                {
                    flag = false;
                    ErrorMsg = FieldCaption(lstPageField, "year_1") + " " + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(obj.SlabGroupName, ref ErrorMsg, true))
                {
                    flag = false;
                    ErrorMsg = FieldCaption(lstPageField, "SlabGroupName") + " " + ErrorMsg;
                }
                else if (obj.SlabGroupId == 0 && IsSlabGroupExists(obj.SlabGroupName))
                {
                    // Reached only for a new group (SlabGroupId 0); an existing group may keep its
                    // own name without clashing with itself.
                    flag = false;
                    ErrorMsg = FieldCaption(lstPageField, "SlabGroupName") + " already exists";
                }
                else if (!SylaTec.Validate.InputString(obj.SlabGroupDesc, ref ErrorMsg))
                {
                    flag = false;
                    ErrorMsg = FieldCaption(lstPageField, "SlabGroupDesc") + " " + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(obj.StateIds, ref ErrorMsg, true))
                {
                    flag = false;
                    ErrorMsg = FieldCaption(lstPageField, "StateIds") + " " + ErrorMsg;
                }
                else if (!SylaTec.Validate.InputString(obj.GradeIds, ref ErrorMsg, true))
                {
                    flag = false;
                    ErrorMsg = FieldCaption(lstPageField, "GradeIds") + " " + ErrorMsg;
                }
                else if (!string.IsNullOrEmpty(obj.GradeIds))
                {
                    // The deeper checks run only when grade ids are present; Grades is reused by
                    // all three blocks below.
                    var Grades = CsharpHelper.ConvertToListInt(obj.GradeIds);

                    // Side effect on the caller's object: mnth_year is filled in here and used by
                    // the slab lookup below. If validation stops earlier, it is never set.
                    obj.mnth_year = CommonFunctions.MonthYear(obj.year, obj.mnth);

                    // Check - Selected grade has the variable we are defining eg v100 - salarycolumns(null) - v100
                    if (flag)
                    {
                        // Every selected grade must have a salary column whose col_code equals
                        // for_col. The loop stops at the first grade that lacks it.
                        var objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                        var salcolumns = objSalaryColumnManager.GetList(Grades);
                        foreach (var Id in Grades)
                        {
                            // The grade name is looked up only to build the message; if the grade
                            // is not found, the name is null and the message has a blank in its
                            // place.
                            var GradeName = new GradeManager(objSpineUserIdentity).GetItem(Id)?.grade;
                            if (salcolumns != null)
                            {
                                if (!salcolumns.Exists(a => a.objGrade.GradeId == Id && a.col_code == obj.for_col))
                                {
                                    flag = false;
                                    ErrorMsg = FieldCaption(lstPageField, "grade") + ": " + GradeName + " don't have " + obj.for_col + " defined in salary heads.";
                                    break;
                                }
                            }
                            else
                            {
                                // No salary columns came back for the grades, so the first grade
                                // in the list is reported as lacking the column.
                                flag = false;
                                ErrorMsg = FieldCaption(lstPageField, "grade") + ": " + GradeName + " don't have " + obj.for_col + " defined in salary heads.";
                                break;
                            }
                        }
                    }

                    // Slab can exist for only one grade and one state for each month-year .. therefor selected state has grade for chossen mnth-year
                    if (flag)
                    {
                        // Is Slab exist with same state and grade for chosen month-year
                        var objSlabMastDB = new SlabMastDB(mCompanyCode);
                        var objGradeManager = new GradeManager(objSpineUserIdentity);
                        var objStateManager = new StateManager(objSpineUserIdentity);
                        var States = CsharpHelper.ConvertToListInt(obj.StateIds);
                        // All slabs for the new month-year. A conflict is a slab whose state is
                        // among StateIds, whose grade is among GradeIds and whose for_col matches.
                        var Slabs = objSlabMastDB.GetList(obj.mnth_year, true);

                        // Editing an existing group: the group's own slabs must not count as
                        // conflicts against itself.
                        if (obj.SlabGroupId > 0)
                        {
                            var newSlabs = new List<SlabMast>();

                            // Same month-year as before: slabs that match an old state, an old
                            // grade and this for_col belong to the group being edited and are
                            // skipped. Example: old states {3}, old grades {7}; a slab for state
                            // 3, grade 7 and the same column is skipped.
                            if (obj.mnth_year == obj.Oldmnth_year)
                            {
                                var OldGrades = obj.OldGradeIds != null ? CsharpHelper.ConvertToListInt(obj.OldGradeIds) : new List<int>();
                                var OldStates = obj.OldStateIds != null ? CsharpHelper.ConvertToListInt(obj.OldStateIds) : new List<int>();

                                if (Slabs != null && (States != OldStates || Grades != OldGrades))
                                {
                                    foreach (var slab in Slabs)
                                    {
                                        // Check if this slab is the one which we are editing, than keep it in list to check agains
                                        if (OldStates.Exists(a => a.Equals(slab.objState.State_ID)) &&
                                            OldGrades.Exists(a => a.Equals(slab.objGrade.GradeId)) &&
                                            slab.for_col == obj.for_col) { continue; }

                                        // Slabs that are kept here are then checked for conflicts
                                        // in the loop below.
                                        newSlabs.Add(slab);
                                    }
                                }
                            }
                            else
                            {
                                // The month-year changed, so the group has no slabs of its own in
                                // the new month-year yet, and every slab found there is a
                                // candidate conflict.
                                if (Slabs != null)
                                    newSlabs = Slabs;
                            }

                            // SlabGroup is being updated and have new stateid or gradeid
                            foreach (var slab in newSlabs)
                            {
                                // The first matching slab stops the check. The message looks up
                                // the grade and state names of that slab.
                                if (States.Exists(a => a.Equals(slab.objState.State_ID)) &&
                                    Grades.Exists(b => b.Equals(slab.objGrade.GradeId)) &&
                                    slab.for_col == obj.for_col)
                                {
                                    flag = false;
                                    ErrorMsg = FieldCaption(lstPageField, "grade") + ": " + objGradeManager.GetItem(slab.objGrade.GradeId).grade + " and " +
                                        FieldCaption(lstPageField, "State_name") + ":" + objStateManager.GetItem(slab.objState.State_ID).State_name +
                                        " already have a slab defined in Month-Year : " + CommonFunctions.GetMonthYearName(obj.mnth, obj.year, "MMM") + " for " + obj.for_col + ".";
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // It's new slabgroup being added
                            if (Slabs != null)
                            {
                                // New group: any slab in the month-year with a matching state,
                                // grade and column blocks the insert.
                                foreach (var slab in Slabs)
                                {
                                    if (States.Exists(a => a.Equals(slab.objState.State_ID)) &&
                                        Grades.Exists(b => b.Equals(slab.objGrade.GradeId)) &&
                                        obj.for_col == slab.for_col)
                                    {
                                        flag = false;
                                        ErrorMsg = FieldCaption(lstPageField, "grade") + ": " + objGradeManager.GetItem(slab.objGrade.GradeId).grade + " and " +
                                            FieldCaption(lstPageField, "State_name") + ":" + objStateManager.GetItem(slab.objState.State_ID).State_name +
                                            " already have a slab defined in Month-Year : " + CommonFunctions.GetMonthYearName(obj.mnth_year, "MMM") + " for " + obj.for_col + ".";
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Check : select mth/year find slabs, if slabs exists than if any of the salary codes of slab not exists in 
                    // Selected grade salary definition than throw error
                    if (flag)
                    {
                        // The calc_on values of the slabs entered by the user; each one must exist
                        // as a salary variable for every selected grade.
                        var lstUserSelectedVar = obj.lstSlabMast.Select(a => a.calc_on).ToList();
                        var objSalaryColumnManager = new SalaryColumnManager(objSpineUserIdentity);
                        // Fetched once for all grades and then filtered by GradeId inside the
                        // loop.
                        var allVarList = objSalaryColumnManager.GetVariables(0);   // 0 is to find all variables
                        if (allVarList != null)
                        {
                            foreach (var Id in Grades)
                            {
                                // First rule: the grade must have at least one variable of any
                                // kind.
                                if (!allVarList.Exists(a => a.objGrade.GradeId == Id))
                                {
                                    flag = false;
                                    ErrorMsg = "Selected " + FieldCaption(lstPageField, "grade") + " don't have salary heads with variables.";
                                    break;
                                }

                                // Second rule: at least one of the selected variables must be
                                // defined for this grade.
                                if (!allVarList.Exists(a => (a.objGrade.GradeId == Id && lstUserSelectedVar.Any(b => b.Equals(a.col_code)))))
                                {
                                    flag = false;
                                    ErrorMsg = "Selected " + FieldCaption(lstPageField, "grade") + " don't have salary heads with variables (" + CsharpHelper.ConvertToCommaSeperatedString(lstUserSelectedVar) + ").";
                                    break;
                                }

                                if (allVarList.Exists(a => (a.objGrade.GradeId == Id && lstUserSelectedVar.Any(b => b.Equals(a.col_code)))))
                                {
                                    // remove selected variables which exist as salary head, future variables will be pending so identify them from above list
                                    var matchedVars = allVarList.Where(a => (a.objGrade.GradeId == Id && lstUserSelectedVar.Any(b => b.Equals(a.col_code)))).Select(a => a.col_code).ToList();
                                    // Third rule: every selected variable must be matched.
                                    // Example: selected {v1, v2}, grade defines v1 only, so
                                    // matched is {v1}, pending is {v2}, and the error lists v2.
                                    if (matchedVars.Count > 0)
                                    {
                                        var pendingVars = lstUserSelectedVar.Except(matchedVars).ToList();
                                        if (pendingVars.Count > 0)
                                        {
                                            flag = false;
                                            ErrorMsg = "Selected " + FieldCaption(lstPageField, "grade") + " don't have salary heads with variables (" + CsharpHelper.ConvertToCommaSeperatedString(pendingVars) + ").";
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With no variables returned at all, no grade can pass the variable
                            // checks.
                            flag = false;
                            ErrorMsg = "Salary heads don't have any variables.";
                        }
                    }
                }

                return flag;
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Validation failed for bank master.", ex, MethodBase, ExceptionHandler.ExceptionType.Log);
                // Any exception fails validation; Save then returns this message because it is
                // non-empty.
                ErrorMsg = " failed to validate!";
                return false;
            }
        }

        /// <summary>
        /// Adds record to log table against DML act.
        /// </summary>
        private bool AddLog(SpinePayCommon.BO.UserLog.UserLogMode pAction,string pRemark)
        {
            // Builds one log row for the current user, with the time, the module and an action
            // code taken from the log mode.
            SpinePayCommon.BO.UserLog objUserLog = new SpinePayCommon.BO.UserLog();
            SpinePayCommon.BLL.UserPageManager objUserPageManager = new SpinePayCommon.BLL.UserPageManager(objSpineUserIdentity);

            objUserLog.UserId = objSpineUserIdentity.UserId;
            objUserLog.EntryTime = DateTime.Now;
            // The module id comes from the page header for the slab master page, and it also
            // starts the remark text.
            objUserLog.ModuleId = objUserPageManager.GetPageHeader("slab_mast");
            objUserLog.ActionId = (byte)pAction;

            // Only Insert, Update and Delete set Remarks; any other mode leaves it unset.
            if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Insert)
                objUserLog.Remarks = objUserLog.ModuleId + " new record added " + pRemark;
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Update)
                objUserLog.Remarks = objUserLog.ModuleId + " record edited " + pRemark;
            else if (pAction == SpinePayCommon.BO.UserLog.UserLogMode.Delete)
                objUserLog.Remarks = objUserLog.ModuleId + " record deleted " + pRemark;

            SpinePayCommon.BLL.UserLogManager objUserLogManager = new SpinePayCommon.BLL.UserLogManager(objSpineUserIdentity);

            // The log manager signals success with an empty string. Save and Delete do not check
            // this result, so a log failure does not change their returned message.
            if (objUserLogManager.Save(objUserLog) == string.Empty)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// check for SlabGroup master value if it's already exists with mention value or not.
        /// </summary>
        /// <param name="SlabGroupName">string</param>
        /// <returns>returns boolean type value.
        /// true if exists false if not exists.</returns>
        private bool IsSlabGroupExists(string SlabGroupName)
        {
            try
            {
                // An exception is logged and returns false, which ValidateData reads as "name not
                // taken".
                return objSlabGroupMasterDB.IsSlabGroupExists(SlabGroupName);
            }
            catch (Exception ex)
            {
                Type MethodBase = Type.GetType(MYNAMESPACE);
                SylaTec.ExceptionHandler.ExceptionLog("Cannot find record of SlabGroupMaster Master", ex, MethodBase, ExceptionHandler.ExceptionType.Log);
                return false;
            }
        }

        public string FieldCaption(List<SpinePayCommon.BO.PageField> lstPageField, string FieldName)
        {
            // Looks up the caption for a field name in the page's field list; every user-facing
            // message in this class builds its captions through here.
            return SpinePayCommon.BLL.PageFieldManager.FieldCaption(lstPageField, FieldName, "");
        }
        #endregion
        /// <summary>
        /// Creates a fixed set of slabs, and a slab group when one is missing, for one state and
        /// each selected checked grade. It always returns a dictionary with exactly one entry: the
        /// key is success and the value is the message.
        /// </summary>
        public Dictionary<bool, string> NewMaharashtraSlab(DraroTro.BO.SingleSelection objSingleSelection)
        {
            Dictionary<bool, string> dicErrMsg = new Dictionary<bool, string>();
            try
            {
                // The target month-year, year and month are fixed values in the code and are not
                // taken from the selection.
                int mthYear = 202304;
                int year = 2023;
                int saveCount = 0;
                int slabRetVal = 0;
                int saveCountSlabGrp = 0;
                byte mnth = (byte)4;
                bool success = false;
                string msg = string.Empty;
                string csText = string.Empty;
                string calcCode = string.Empty;
                List<SalaryColumn> salCols = new List<SalaryColumn>();
                List<SlabMast> lstSlabMasts = new List<SlabMast>();
                SlabGroupMaster objSlabGross = null;
                GradeManager objGradeMgr = new GradeManager(objSpineUserIdentity);
                StateManager objStateMgr = new StateManager(objSpineUserIdentity);
                SalaryColumnManager objSalaryColumnMgr = new SalaryColumnManager(objSpineUserIdentity);
                SlabMastDB objSlabMstDB = new SlabMastDB(mCompanyCode);
                // validateCtrl has already added its own entry; on failure, that dictionary is
                // returned as it stands.
                if (!validateCtrl(objSingleSelection, ref dicErrMsg))
                {
                    return dicErrMsg;
                }
                List<int> gradeIds = new List<int>();
                gradeIds = CsharpHelper.ConvertToListInt(objSingleSelection.Sngl_GradeID);
                // Only grades whose Checker is "Y" are processed; the others are dropped quietly.
                List<DraroTro.BO.Grade> grades = objGradeMgr.GetList(gradeIds)?.Where(x => x.Checker == "Y")?.ToList();
                // The state id arrives as a string; a non-numeric value throws here and ends in
                // the generic catch message.
                var state = objStateMgr.GetItem(Convert.ToInt32(objSingleSelection.Sngl_StateID));
                if (state != null && grades != null && grades.Count > 0)
                {
                    foreach (var grade in grades)
                    {
                        salCols = objSalaryColumnMgr.GetList(grade.GradeId);
                        if (salCols != null && salCols.Count > 0)
                        {
                            // The grade's salary column flagged as P_Tax supplies the column code
                            // for the slabs. Without one, the grade is skipped and only msg
                            // records it.
                            csText = salCols.Where(x => x.f_slab == SalaryColumn.SalaryColumnType.P_Tax)?.FirstOrDefault()?.col_code;
                            if (!string.IsNullOrWhiteSpace(csText))
                            {
                                //check for added slab
                                lstSlabMasts = objSlabMstDB.GetList(mthYear, new List<int> { state.State_ID }, new List<int> { grade.GradeId }, csText, false);
                                if (lstSlabMasts != null && lstSlabMasts.Count > 0)
                                {
                                    // calc_on is copied from the found slab with the highest
                                    // mnth_yr, so new slabs keep using the same variable.
                                    calcCode = lstSlabMasts.OrderByDescending(x => x.mnth_yr)?.FirstOrDefault()?.calc_on;
                                }
                                else
                                {
                                    // With no earlier slab to copy from, this fixed variable code
                                    // is used.
                                    calcCode = "v9";
                                }

                                // The same lookup with the last argument true; slabs are created
                                // only when this one finds nothing.
                                lstSlabMasts = objSlabMstDB.GetList(mthYear, new List<int> { state.State_ID }, new List<int> { grade.GradeId  }, csText,true);
                                if (lstSlabMasts == null || lstSlabMasts.Count == 0)
                                {
                                    // Each of the four bands is saved separately, and only
                                    // positive return counts are added.
                                    var objSlabMast = GetNewMHSlabs(mnth, year, mthYear, grade, state.State_ID, csText, calcCode);
                                    foreach (var item in objSlabMast)
                                    {
                                        slabRetVal = objSlabMstDB.Save(item);
                                        if (slabRetVal > 0)
                                        {
                                            // saveCount totals the saves across all grades, not
                                            // only the current one.
                                            saveCount += slabRetVal;
                                        }
                                    }
                                    if (saveCount > 0)
                                    {
                                        // A group is added only when none exists yet for this
                                        // grade, state and month-year; it is logged only if its
                                        // save reports rows.
                                        if(!objSlabGroupMasterDB.CheckSlabGroupExist(grade.GradeId, state.State_ID,mthYear))
                                        {
                                            objSlabGross = new SlabGroupMaster();
                                            objSlabGross.mnth = mnth;
                                            objSlabGross.year = year;
                                            objSlabGross.mnth_year = mthYear;
                                            // The group is named after the state, so groups
                                            // created this way for different grades share a name.
                                            objSlabGross.SlabGroupName = state.State_name;
                                            objSlabGross.StateIds = state.State_ID.ToString();
                                            objSlabGross.GradeIds = grade.GradeId.ToString();
                                            objSlabGross.for_col = csText;
                                            saveCountSlabGrp = objSlabGroupMasterDB.SaveSlabGroupMaster(objSlabGross);
                                            if(saveCountSlabGrp > 0)
                                            {
                                                remark = "Slab group " + objSlabGross.SlabGroupName + " save successfully for State: " + state.State_name + ", Grade: " + grade.grade + ", Year: " + CommonFunctions.GetMonthYearName(mnth, year, "MMM");
                                                this.AddLog(SpinePayCommon.BO.UserLog.UserLogMode.Insert, remark);
                                            }
                                        }
                                        // Logged for each grade whenever saveCount is above zero
                                        // at this point.
                                        remark = "Slab defined successfully for State: " + state.State_name + ", Grade: " + grade.grade + ", Year: " + CommonFunctions.GetMonthYearName(mnth, year, "MMM");
                                        this.AddLog(SpinePayCommon.BO.UserLog.UserLogMode.Insert, remark);
                                    }
                                }
                                else
                                {
                                    // msg keeps only the latest per-grade note. A later grade
                                    // overwrites it, and any successful save replaces it at the
                                    // end.
                                    msg = "Slab already defined for State: " + state.State_name + ", Year: " + CommonFunctions.GetMonthYearName(mnth, year, "MMM");
                                }

                            }
                            else
                            {
                                // Same as above: this note survives only if nothing is saved for
                                // any grade.
                                msg = "P.Tax salary head does not exist.";
                            }
                        }
                    }

                }
                else
                {
                    success = false;
                    if (state == null)
                    {
                        msg = "State not found";
                    }
                    else if (grades == null || grades.Count == 0)
                    {
                        msg = "No grade found";
                    }
                }

                // Success depends only on saveCount, so one grade saving is enough; the final
                // message names the state but no grade.
                if (saveCount > 0)
                {
                    success = true;
                    msg = "Slab defined successfully for State: " + state.State_name + ", Year: " + CommonFunctions.GetMonthYearName(mnth, year, "MMM");
                }
                else
                {
                    success = false;
                    if(string.IsNullOrWhiteSpace(msg))
                    {
                        msg = "No record found.";
                    }
                }
                // Clearing is required: validateCtrl already added the key true, and adding the
                // same key again would throw.
                dicErrMsg.Clear();
                dicErrMsg.Add( success,msg);

                return dicErrMsg;
            }
            catch (Exception)
            {
                // Any exception, including a bad state id, ends with a single generic failure
                // entry.
                dicErrMsg.Clear();
                dicErrMsg.Add(false, "Something Went Wrong.");
                return dicErrMsg;
            }
        }

        /// <summary>
        /// Builds four slab rows with the same month, year, column, calc_on, grade and state. The
        /// salary ranges 0–7500, 7501–10000, 10001–25000 and 25001–9999999 run on without gap or
        /// overlap.
        /// </summary>
        private List<SlabMast> GetNewMHSlabs(byte mnth, int year, int mnthyear, DraroTro.BO.Grade grade, int stateId, string pTaxCode, string calcCode)
        {
            List<SlabMast> lstSlabs = new List<SlabMast>();
            // objGrade and objState are used without being created here, so this relies on
            // SlabMast creating them itself.
            SlabMast slab = new SlabMast();
            slab.mnth = mnth;
            slab.year_1 = year;
            slab.mnth_yr = mnthyear;
            slab.for_col = pTaxCode;
            slab.calc_on = calcCode;
            slab.objGrade.grade = grade.grade;
            slab.objGrade.GradeId = grade.GradeId;
            slab.objState.State_ID = stateId;
            slab.frmla = 0;
            slab.sal_from = 0;
            slab.sal_to = 7500;

            // Only this first band sets the branch and every month-specific value to zero
            // explicitly. The later bands set a few of these fields and leave the rest at whatever
            // SlabMast gives by default.
            slab.branch = string.Empty;
            slab.febfrmla = 0;
            slab.frmla_W = 0;
            slab.frmla_01 = 0;
            slab.frmla_02 = 0;
            slab.frmla_03 = 0;
            slab.frmla_04 = 0;
            slab.frmla_05 = 0;
            slab.frmla_06 = 0;
            slab.frmla_07 = 0;
            slab.frmla_08 = 0;
            slab.frmla_09 = 0;
            slab.frmla_10 = 0;
            slab.frmla_11 = 0;
            slab.frmla_12 = 0;
            lstSlabs.Add(slab);

            slab = new SlabMast();
            slab.mnth = mnth;
            slab.year_1 = year;
            slab.mnth_yr = mnthyear;
            slab.for_col = pTaxCode;
            slab.calc_on = calcCode;
            slab.objGrade.grade = grade.grade;
            slab.objGrade.GradeId = grade.GradeId;
            slab.objState.State_ID = stateId;
            // Second band: frmla 175 and febfrmla 100; the other month-specific fields are not
            // set.
            slab.frmla = 175;
            slab.sal_from = 7501;
            slab.sal_to = 10000;
            slab.febfrmla = 100;
            lstSlabs.Add(slab);


            slab = new SlabMast();
            slab.mnth = mnth;
            slab.year_1 = year;
            slab.mnth_yr = mnthyear;
            slab.for_col = pTaxCode;
            slab.calc_on = calcCode;
            slab.objGrade.grade = grade.grade;
            slab.objGrade.GradeId = grade.GradeId;
            slab.objState.State_ID = stateId;
            // Third band: frmla 200, febfrmla 100, frmla_02 100; frmla_W and frmla_01 are set to
            // zero.
            slab.frmla = 200;
            slab.sal_from = 10001;
            slab.sal_to = 25000;
            slab.febfrmla = 100;
            slab.frmla_W = 0;
            slab.frmla_01 = 0;
            slab.frmla_02 = 100;

            lstSlabs.Add(slab);

            slab = new SlabMast();
            slab.mnth = mnth;
            slab.year_1 = year;
            slab.mnth_yr = mnthyear;
            slab.for_col = pTaxCode;
            slab.calc_on = calcCode;
            slab.objGrade.grade = grade.grade;
            slab.objGrade.GradeId = grade.GradeId;
            slab.objState.State_ID = stateId;
            // Fourth band: the upper limit 9999999 covers every higher amount. It is the only band
            // that sets frmla_W to 200 and frmla_W_02.
            slab.frmla = 200;
            slab.sal_from = 25001;
            slab.sal_to = 9999999;
            slab.febfrmla = 100;
            slab.frmla_W = 200;
            slab.frmla_01 = 0;
            slab.frmla_02 = 100;
            slab.frmla_W_02 = 100;

            lstSlabs.Add(slab);



            return lstSlabs;
        }

        /// <summary>
        /// Checks the selection in order (the object, then the state id, then the grade id) and
        /// stops at the first gap. It always adds exactly one entry, so the caller must pass a
        /// dictionary with no entry for that key.
        /// </summary>
        private bool validateCtrl(DraroTro.BO.SingleSelection objSingleSelection, ref Dictionary<bool, string> dicErrMsg)
        {
            bool success = true;
            string msg = string.Empty;
            if (objSingleSelection == null)
            {
                success = false;
                msg = "Missing required fields.";
            }
            else if (string.IsNullOrWhiteSpace(objSingleSelection.Sngl_StateID))
            {
                success = false;
                msg = "State can not be blank.";
            }
            else if (string.IsNullOrWhiteSpace(objSingleSelection.Sngl_GradeID))
            {
                success = false;
                msg = "Grade can not be blank.";
            }
            // On success the entry is (true, empty string), which NewMaharashtraSlab clears before
            // adding its own result.
            dicErrMsg.Add(success, msg);
            return success;
        }
    }
}
